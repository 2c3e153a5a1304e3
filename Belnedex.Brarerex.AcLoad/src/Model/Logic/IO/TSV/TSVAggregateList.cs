/*
 * Turns the load results of the bound document into one tab-separated text table: a header row,
 * then, zone by zone, rows for sub-zones, load categories or rooms, each group followed by a total
 * row. GetTSV walks the zones and picks one of three layouts per zone, and each row is built by
 * one of four private builders. Each builder fills a string array indexed by the Items enum and
 * joins it with joinChr. The document, the optional zone filter and the separator are fixed per
 * instance, so one instance always reads the same document object.
 */
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.TSV
{
    /// <summary>
    /// Column positions come from the Items enum, so a row is valid only if every builder sizes its
    /// array from that enum and writes through its members; cells a builder never sets stay null
    /// and are joined as empty text.
    /// </summary>
    public class TSVAggregateList
    {
        /// <summary>
        /// One static logger shared by all instances, keyed to the class that declares this field.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Null means every zone is written; otherwise only zones whose ID is in the list start a
        /// group, though sub-zones listed under an accepted parent are written without being
        /// checked against it.
        /// </summary>
        private List<int> outputZones;
        /// <summary>
        /// Used as the separator in every row builder, so the header and data rows always have the
        /// same number of fields.
        /// </summary>
        private string joinChr = "\t";
        /// <summary>
        /// Read once when the instance is created, so GetTSV works on whatever document object was
        /// bound under this key at construction, not at the time of the call.
        /// </summary>
        private AlmDocument doc = AcLoad.Presentation.Content.BindManager.Get("").DocData;

        public TSVAggregateList(List<int> outputZones = null)
        {
            this.outputZones = outputZones;
        }

        /// <summary>
        /// Returns the whole table as one string with rows joined by Environment.NewLine, or an
        /// empty string (no header either) when the document has no rooms; the start and end log
        /// lines wrap both outcomes.
        /// </summary>
        public string GetTSV()
        {
            logger.Info(LogUtility.GetStartLog(""));

            // The check is on rooms, not zones: a document with zones but no rooms still yields
            // nothing.
            if (doc.Rooms.Count <= 0)
            {
                logger.Info(LogUtility.GetEndLog(""));
                return "";
            }

            // Rows are collected in output order, so the header added next always comes first.
            var wRes = new List<string>();
            wRes.Add(getTitleRow());

            // Every zone in doc.Zones is visited, including zones that are children of another
            // zone, so a child zone appears once as a row under its parent and again as its own
            // group if the filter lets it through.
            foreach (var zone in doc.Zones)
            {
                if (outputZones != null && outputZones.Contains(zone.ID) == false)
                    continue;
                // Set when at least one detail row was added for the current group; the matching
                // total row is written only if it is true.
                var divideFlg = false;
                var zoneLoad = doc.ReadZoneLoad(zone.ID);
                // A zone with children is summarised only by its children's totals plus its own
                // total row; its own rooms and categories are not listed here.
                if (doc.Zones.Count(x => x.ParentID == zone.ID) > 0)
                {
                    // For example, a zone with children A and B gives a row for A, a row for B and
                    // then the parent's total row, each child row using that child's LoadTotal and
                    // no load category.
                    foreach (var subZone in doc.Zones.FindAll(x => x.ParentID == zone.ID))
                    {
                        wRes.Add(getZoneLoadRow(subZone.Name, doc.ReadZoneLoad(subZone.ID).LoadTotal));
                        divideFlg = true;
                    }
                    if (divideFlg)
                        wRes.Add(getZoneLoadTotalRow(zone.Name, zoneLoad));
                }
                else
                {
                    // Zones without categories, or whose categories are all the default type, skip
                    // this block and fall through to the plain room listing below.
                    if (zoneLoad.LoadCategory.Count >= 1)
                    {
                        // Category layout is used only when at least one category is not the
                        // default type.
                        if (zoneLoad.LoadCategory.Exists(x => x.LoadTotalCategory != LoadTotalType.Default))
                        {
                            // First part: one zone-level row per category, labelled with that
                            // category, followed by the zone total.
                            foreach (var category in zoneLoad.LoadCategory)
                            {
                                wRes.Add(getZoneLoadRow(zone.Name, category.LoadValue, category.LoadTotalCategory));
                                divideFlg = true;
                            }
                            if (divideFlg)
                                wRes.Add(getZoneLoadTotalRow(zone.Name, zoneLoad));

                            // Cleared once before the per-category room pass but not between
                            // categories, so once one category has matched a room, every later
                            // category also gets a total row even if no room of its own was
                            // listed.
                            divideFlg = false;
                            // Second part: for each category, the zone's rooms in ViewOrder that
                            // carry that category, followed by a total row built from the zone's
                            // value for that category.
                            foreach (var category in zoneLoad.LoadCategory)
                            {
                                foreach (var room in doc.Rooms.FindAll(x => x.ZoneID == zone.ID).OrderBy(x => x.ViewOrder))
                                {
                                    // Rooms lacking this category are skipped, so the Find below
                                    // always locates a match.
                                    if (doc.ReadRoomLoad(room.ID).LoadCategory.Exists(x => x.LoadTotalCategory == category.LoadTotalCategory))
                                    {
                                        // A room with RoomCount n is written as n identical rows,
                                        // each reporting one room; with RoomCount 0 no row is
                                        // written, but the flag is still set and the category
                                        // total still follows.
                                        for (var ir = 1; ir <= room.RoomCount; ir++)
                                        {
                                            // The room load is read again on every repetition;
                                            // every copy shows the same per-room value.
                                            var roomLoad = doc.ReadRoomLoad(room.ID).LoadCategory.Find(x => x.LoadTotalCategory == category.LoadTotalCategory).LoadValue;
                                            wRes.Add(getRoomLoadRow(zone.Name, category.LoadTotalCategory, room, roomLoad));
                                        }
                                        divideFlg = true;
                                    }
                                }
                                if (divideFlg)
                                    wRes.Add(getRoomLoadTotalRow(zone.Name, category.LoadTotalCategory, category.LoadValue));
                            }
                            // Skips the plain room listing, which would otherwise repeat these
                            // rooms without category labels.
                            continue;
                        }
                    }

                    // Plain layout: the zone's rooms in ViewOrder, each repeated RoomCount times
                    // under the default category, then the zone total if the zone has any room.
                    foreach (var room in doc.Rooms.FindAll(x => x.ZoneID == zone.ID).OrderBy(x => x.ViewOrder))
                    {
                        for (var ir = 1; ir <= room.RoomCount; ir++)
                        {
                            var roomLoad = doc.ReadRoomLoad(room.ID).LoadTotal;
                            wRes.Add(getRoomLoadRow(zone.Name, LoadTotalType.Default, room, roomLoad));
                        }
                        divideFlg = true;
                    }
                    if (divideFlg)
                        wRes.Add(getZoneLoadTotalRow(zone.Name, zoneLoad));
                }
            }

            logger.Info(LogUtility.GetEndLog(""));
            // Rows are joined with the platform newline, while fields inside a row use joinChr.
            return string.Join(Environment.NewLine, wRes);
        }

        /// <summary>
        /// Member order is the column order of every row, and the members have the default values 0
        /// to 30, which is why each builder can cast them straight to array indexes; a new member
        /// widens every row and needs its own header text.
        /// </summary>
        private enum Items
        {
            系統, 集計区分, 階, 室番号, 名称, 室数, 面積, 容積, 人員, 外気量,
            冷_室内SH_9, 冷_室内SH_12, 冷_室内SH_14, 冷_室内SH_16,
            冷_室内LH_9, 冷_室内LH_12, 冷_室内LH_14, 冷_室内LH_16,
            冷_外気TH_9, 冷_外気TH_12, 冷_外気TH_14, 冷_外気TH_16,
            冷_合計TH_9, 冷_合計TH_12, 冷_合計TH_14, 冷_合計TH_16, 冷_単位負荷,
            暖_室内TH, 暖_外気TH, 暖_合計TH, 暖_単位負荷
        };

        /// <summary>
        /// Builds the header row; a cell for an Items member missing here would be an empty header
        /// field, not an error.
        /// </summary>
        private string getTitleRow()
        {
            // The array length is the number of enum members, 31, matching the data rows.
            var res = new string[Enum.GetValues(typeof(Items)).Length];

            res[(int)Items.系統] = "系統";
            res[(int)Items.集計区分] = "集計区分";
            res[(int)Items.階] = "階";
            res[(int)Items.室番号] = "区分／室番号";
            res[(int)Items.名称] = "名称";
            res[(int)Items.室数] = "室数";
            res[(int)Items.面積] = "面積[m²]";
            res[(int)Items.容積] = "容積[m³]";
            res[(int)Items.人員] = "人員[人]";
            res[(int)Items.外気量] = "外気量[m³/h]";
            res[(int)Items.冷_室内SH_9] = "冷房室内顕熱9時";
            res[(int)Items.冷_室内SH_12] = "冷房室内顕熱12時";
            res[(int)Items.冷_室内SH_14] = "冷房室内顕熱14時";
            res[(int)Items.冷_室内SH_16] = "冷房室内顕熱16時";
            res[(int)Items.冷_室内LH_9] = "冷房室内潜熱9時";
            res[(int)Items.冷_室内LH_12] = "冷房室内潜熱12時";
            res[(int)Items.冷_室内LH_14] = "冷房室内潜熱14時";
            res[(int)Items.冷_室内LH_16] = "冷房室内潜熱16時";
            res[(int)Items.冷_外気TH_9] = "冷房外気9時";
            res[(int)Items.冷_外気TH_12] = "冷房外気12時";
            res[(int)Items.冷_外気TH_14] = "冷房外気14時";
            res[(int)Items.冷_外気TH_16] = "冷房外気16時";
            res[(int)Items.冷_合計TH_9] = "冷房全熱9時";
            res[(int)Items.冷_合計TH_12] = "冷房全熱12時";
            res[(int)Items.冷_合計TH_14] = "冷房全熱14時";
            res[(int)Items.冷_合計TH_16] = "冷房全熱16時";
            res[(int)Items.冷_単位負荷] = "冷房全熱単位負荷(最大)[W/m²]";
            res[(int)Items.暖_室内TH] = "暖房室内全熱";
            res[(int)Items.暖_外気TH] = "暖房外気全熱";
            res[(int)Items.暖_合計TH] = "暖房全熱合計";
            res[(int)Items.暖_単位負荷] = "暖房単位負荷[W/m²]";

            return string.Join(joinChr, res);
        }

        /// <summary>
        /// Builds a zone-level row. With no load type it is labelled as the default category and
        /// shows the zone name, as used for sub-zones. With a type it shows that category's name in
        /// both the category and name columns, as used for category rows.
        /// </summary>
        private string getZoneLoadRow(string zoneName, ZoneLoadTotalValue laod, LoadTotalType? loadtotalType = null)
        {
            var res = new string[Enum.GetValues(typeof(Items)).Length];
            res[(int)Items.系統] = zoneName;
            if (loadtotalType == null)
            {
                res[(int)Items.集計区分] = Constant.LoadTotals[LoadTotalType.Default].Name;
                res[(int)Items.室番号] = "系統";
                res[(int)Items.名称] = zoneName;
            }
            else
            {
                res[(int)Items.集計区分] = Constant.LoadTotals[(LoadTotalType)loadtotalType].Name;
                res[(int)Items.室番号] = "ゾーン";
                res[(int)Items.名称] = Constant.LoadTotals[(LoadTotalType)loadtotalType].Name;
            }
            // Descriptive values that are null print as empty cells, while the load values below
            // print 0 when missing because GetValueOrDefault replaces null with zero.
            res[(int)Items.室数] = laod.RoomCount?.ToString() ?? "";
            res[(int)Items.面積] = laod.FloorArea?.ToString() ?? "";
            res[(int)Items.容積] = laod.Volume?.ToString() ?? "";
            res[(int)Items.人員] = laod.PeopleCount?.ToString() ?? "";
            res[(int)Items.外気量] = laod.OutdoorAirVolume?.ToString() ?? "";

            // Indoor load gives sensible and latent cooling columns at 9, 12, 14 and 16 o'clock
            // and the heating indoor column; outdoor air and total give total-heat values only.
            var loadIndoor = laod.IndoorLoad;
            res[(int)Items.冷_室内SH_9] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_12] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_14] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_16] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_9] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_12] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_14] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_16] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();

            var loadOutdoor = laod.OutdoorAirLoad;
            res[(int)Items.冷_外気TH_9] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_12] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_14] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_16] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();

            var loadTotal = laod.Total;
            res[(int)Items.冷_合計TH_9] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_12] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_14] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_16] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();
            // The cooling unit load is taken at the hour where the summer total heat peaks, as
            // chosen by SummerTHMaxTime, rather than at a fixed hour, so it matches whichever of
            // the four hour columns is largest.
            res[(int)Items.冷_単位負荷] = laod.TotalUnit(HeatType.TH, loadTotal.SummerTHMaxTime()).GetValueOrDefault().ToString();

            // Heating columns use the single Winter time for the indoor, outdoor and total heat
            // values and for the unit load.
            res[(int)Items.暖_室内TH] = loadIndoor.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_外気TH] = loadOutdoor.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_合計TH] = loadTotal.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_単位負荷] = laod.TotalUnit(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();

            return string.Join(joinChr, res);
        }

        /// <summary>
        /// Builds the closing total row of a zone group from the zone's overall LoadTotal; the
        /// floor and number columns stay empty and the name column holds the total label.
        /// </summary>
        private string getZoneLoadTotalRow(string zoneName, ZoneLoad laod)
        {
            var res = new string[Enum.GetValues(typeof(Items)).Length];
            res[(int)Items.系統] = zoneName;
            res[(int)Items.集計区分] = Constant.LoadTotals[LoadTotalType.Default].Name;
            res[(int)Items.名称] = "（合計）";

            // Every value in this row comes from this aggregated LoadTotal, not from a sum of the
            // rows printed above it.
            var row = laod.LoadTotal;
            res[(int)Items.室数] = row.RoomCount?.ToString() ?? "";
            res[(int)Items.面積] = row.FloorArea?.ToString() ?? "";
            res[(int)Items.容積] = row.Volume?.ToString() ?? "";
            res[(int)Items.人員] = row.PeopleCount?.ToString() ?? "";
            res[(int)Items.外気量] = row.OutdoorAirVolume?.ToString() ?? "";

            var loadIndoor = row.IndoorLoad;
            res[(int)Items.冷_室内SH_9] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_12] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_14] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_16] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_9] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_12] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_14] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_16] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();

            var loadOutdoor = row.OutdoorAirLoad;
            res[(int)Items.冷_外気TH_9] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_12] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_14] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_16] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();

            var loadTotal = row.Total;
            res[(int)Items.冷_合計TH_9] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_12] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_14] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_16] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();
            res[(int)Items.冷_単位負荷] = row.TotalUnit(HeatType.TH, loadTotal.SummerTHMaxTime()).GetValueOrDefault().ToString();

            res[(int)Items.暖_室内TH] = loadIndoor.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_外気TH] = loadOutdoor.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_合計TH] = loadTotal.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_単位負荷] = row.TotalUnit(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();

            return string.Join(joinChr, res);
        }

        /// <summary>
        /// Builds one room row: descriptive columns come from the Room itself, load columns from
        /// the given room load value, and the room count column is always 1 because multi-room
        /// entries are written once per room by the caller.
        /// </summary>
        private string getRoomLoadRow(string zoneName, LoadTotalType loadtotalType, Room room, RoomLoadTotalValue laod)
        {
            var res = new string[Enum.GetValues(typeof(Items)).Length];
            res[(int)Items.系統] = zoneName;
            res[(int)Items.集計区分] = Constant.LoadTotals[loadtotalType].Name;
            res[(int)Items.階] = room.FloorName;
            res[(int)Items.室番号] = room.Number;
            res[(int)Items.名称] = room.Name;
            res[(int)Items.室数] = "1";
            res[(int)Items.面積] = room.Area?.ToString() ?? "";
            res[(int)Items.容積] = room.Volume?.ToString() ?? "";
            res[(int)Items.人員] = room.HumanLoadPeopleCount?.ToString() ?? "";
            res[(int)Items.外気量] = room.OutdoorAirDesign?.ToString() ?? "";

            // Room load values expose their indoor and total parts as IndoorLoadTotal and
            // LoadTotal, unlike the zone values used in the other builders.
            var loadIndoor = laod.IndoorLoadTotal;
            res[(int)Items.冷_室内SH_9] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_12] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_14] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_16] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_9] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_12] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_14] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_16] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();

            var loadOutdoor = laod.OutdoorAirLoad;
            res[(int)Items.冷_外気TH_9] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_12] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_14] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_16] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();

            var loadTotal = laod.LoadTotal;
            res[(int)Items.冷_合計TH_9] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_12] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_14] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_16] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();
            // Same peak-hour rule as the zone rows, applied to this room's own summer totals.
            res[(int)Items.冷_単位負荷] = laod.TotalUnit(HeatType.TH, loadTotal.SummerTHMaxTime()).GetValueOrDefault().ToString();

            res[(int)Items.暖_室内TH] = loadIndoor.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_外気TH] = loadOutdoor.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_合計TH] = loadTotal.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_単位負荷] = laod.TotalUnit(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();


            return string.Join(joinChr, res);
        }

        /// <summary>
        /// Builds the total row closing one category's room list, using the zone's value for that
        /// category, so its room count, area and loads are the zone's figures for the category.
        /// </summary>
        private string getRoomLoadTotalRow(string zoneName, LoadTotalType loadtotalType, ZoneLoadTotalValue laod)
        {
            var res = new string[Enum.GetValues(typeof(Items)).Length];
            res[(int)Items.系統] = zoneName;
            res[(int)Items.集計区分] = Constant.LoadTotals[loadtotalType].Name;
            // Floor and number columns stay empty, so total rows are told apart from room rows by
            // these blanks and the total label.
            res[(int)Items.名称] = "（合計）";

            res[(int)Items.室数] = laod.RoomCount?.ToString() ?? "";
            res[(int)Items.面積] = laod.FloorArea?.ToString() ?? "";
            res[(int)Items.容積] = laod.Volume?.ToString() ?? "";
            res[(int)Items.人員] = laod.PeopleCount?.ToString() ?? "";
            res[(int)Items.外気量] = laod.OutdoorAirVolume?.ToString() ?? "";

            // The column filling below follows the same pattern as getZoneLoadRow, so a column
            // change has to be made in all four builders to keep rows aligned.
            var loadIndoor = laod.IndoorLoad;
            res[(int)Items.冷_室内SH_9] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_12] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_14] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内SH_16] = loadIndoor.Value(HeatType.SH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_9] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_12] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_14] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_室内LH_16] = loadIndoor.Value(HeatType.LH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();

            var loadOutdoor = laod.OutdoorAirLoad;
            res[(int)Items.冷_外気TH_9] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_12] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_14] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_外気TH_16] = loadOutdoor.Value(HeatType.TH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();

            var loadTotal = laod.Total;
            res[(int)Items.冷_合計TH_9] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerAm9).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_12] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm12).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_14] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm14).GetValueOrDefault().ToString();
            res[(int)Items.冷_合計TH_16] = loadTotal.Value(HeatType.TH, CalcTimeType.SummerPm16).GetValueOrDefault().ToString();
            res[(int)Items.冷_単位負荷] = laod.TotalUnit(HeatType.TH, loadTotal.SummerTHMaxTime()).GetValueOrDefault().ToString();

            res[(int)Items.暖_室内TH] = loadIndoor.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_外気TH] = loadOutdoor.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_合計TH] = loadTotal.Value(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();
            res[(int)Items.暖_単位負荷] = laod.TotalUnit(HeatType.TH, CalcTimeType.Winter).GetValueOrDefault().ToString();

            return string.Join(joinChr, res);
        }
    }
}

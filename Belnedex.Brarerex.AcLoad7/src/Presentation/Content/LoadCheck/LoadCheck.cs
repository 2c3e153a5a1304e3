/*
 * Builds the row data for a load-check view from the document data returned by
 * BindManager.Get(string.Empty). GetMaxLoad walks the zone tree recursively and flattens it into
 * one list of OutlineDC entries. Zone entries carry a ZoneLoad, and rooms that are air-conditioned
 * carry a RoomLoad. The static methods each take one of those entries and turn it into LoadValueDc
 * rows: one row per load category (GetZoneLoad, GetRoomLoad), or a line-item breakdown of a single
 * category (GetZoneTypeLoad, GetRoomTypeLoad). The zone methods read only ZoneLoad and the room
 * methods read only RoomLoad, so each must be given the matching kind of entry. IsGroupEnd is set
 * on the rows that close a visual group.
 */
using System.Collections.Generic;
using System.Linq;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    /// <summary>
    /// Apart from the static row builders, the only state is the outline list kept from the last
    /// top-level GetMaxLoad call.
    /// </summary>
    public class LoadCheck
    {
        /// <summary>
        /// Assigned only by a GetMaxLoad call made with level 0, so the nested recursive calls
        /// never replace it with a partial subtree.
        /// </summary>
        public List<OutlineDC> OutlineItemsSource { get; set; }

        /// <summary>
        /// 系統負荷計算項目を取得する
        /// </summary>
        public List<OutlineDC> GetMaxLoad(int parentID = 0, int level = 0)
        {
            // Produces a pre-order flattening of the zone tree. Each zone is followed by its whole
            // subtree, or by its rooms when it has no child zones. For example, zone A (ID 1) has
            // child zone B (ID 2), and B holds rooms r1 and r2. The result is A at level 0, B at
            // level 1, then r1 and r2.
            List<OutlineDC> list = new List<OutlineDC>();
            // The default parentID of 0 selects the zones whose ParentID is 0 as the top level.
            // Siblings are ordered by ViewOrder, so that field decides the display order at every
            // depth.
            foreach (var zone in BindManager.Get(string.Empty).DocData.Zones
                .Where(x => x.ParentID == parentID)
                .OrderBy(o => o.ViewOrder))
            {
                OutlineDC zoneOutline = new OutlineDC();
                zoneOutline.Level = level;
                zoneOutline.Name = zone.Name;
                zoneOutline.ZoneLoad = BindManager.Get(string.Empty).DocData.ReadZoneLoad(zone.ID);
                // A zone's room count comes from its aggregated load total, not from counting
                // rooms, so it reflects the zone and any zones beneath it.
                zoneOutline.RoomCount = zoneOutline.ZoneLoad.LoadTotal.RoomCount;
                list.Add(zoneOutline);

                // Recursing before the rooms are read puts the child zones directly under their
                // parent in the flat list.
                List<OutlineDC> zones = GetMaxLoad(zone.ID, level + 1);
                if (zones.Count != 0)
                {
                    list.AddRange(zones);
                    // A zone that has child zones lists none of its own rooms. Rooms appear only
                    // under leaf zones, even if rooms reference the parent zone's ID.
                    continue;
                }
                // Only rooms flagged as air-conditioned are included, and a null flag counts as
                // not air-conditioned. Room entries never set Level, so they keep the OutlineDC
                // default.
                foreach (var room in BindManager.Get(string.Empty).DocData.Rooms
                    .Where(x => x.ZoneID == zone.ID && (x.C_IsAirCondition ?? false))
                    .OrderBy(o => o.ViewOrder))
                {
                    OutlineDC roomOutline = new OutlineDC();
                    roomOutline.Number = room.Number;
                    roomOutline.Name = room.Name;
                    roomOutline.FloorName = room.FloorName;
                    roomOutline.RoomLoad = BindManager.Get(string.Empty).DocData.ReadRoomLoad(room.ID);
                    roomOutline.RoomCount = room.RoomCount;
                    list.Add(roomOutline);
                }
            }
            // Only the outermost call, which has level 0, publishes the finished list. A direct
            // call with another level returns the list without storing it.
            if (level == 0)
            {
                OutlineItemsSource = list;
            }
            return list;
        }

        /// <summary>
        /// ゾーン負荷を取得する
        /// </summary>
        /// <param name="outline"></param>
        /// <param name="valueItem"></param>
        /// <returns></returns>
        static public List<LoadValueDc> GetZoneLoad(OutlineDC outline, ValueItemType valueItem)
        {
            // The first row is always the zone's overall total, built from LoadTotal. One row
            // follows for each category other than 合計.
            List<LoadValueDc> loadValue = new List<LoadValueDc>();
            var loadTotal = outline.ZoneLoad.LoadTotal;
            //熱負荷集計
            LoadValueDc dc = new LoadValueDc();
            dc.Name = Constant.LoadTotals[LoadTotalType.合計].Name;
            // 負荷合計 fills the sensible, latent and total-heat summer columns at 9, 12, 14 and 16,
            // plus winter total heat. The two unit-load choices fill only the total-heat columns.
            // Any other value leaves the value columns unset, but the row still gets a name and a
            // max time. Null readings become 0 before formatting.
            switch (valueItem)
            {
                case ValueItemType.負荷合計:
                    dc.SummerSH09 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.顕熱, CalcTimeType.夏期_9) ?? 0, 0);
                    dc.SummerSH12 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.顕熱, CalcTimeType.夏期_12) ?? 0, 0);
                    dc.SummerSH14 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.顕熱, CalcTimeType.夏期_14) ?? 0, 0);
                    dc.SummerSH16 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.顕熱, CalcTimeType.夏期_16) ?? 0, 0);
                    dc.SummerLH09 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.潜熱, CalcTimeType.夏期_9) ?? 0, 0);
                    dc.SummerLH12 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.潜熱, CalcTimeType.夏期_12) ?? 0, 0);
                    dc.SummerLH14 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.潜熱, CalcTimeType.夏期_14) ?? 0, 0);
                    dc.SummerLH16 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.潜熱, CalcTimeType.夏期_16) ?? 0, 0);
                    dc.SummerTH09 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.全熱, CalcTimeType.夏期_9) ?? 0, 0);
                    dc.SummerTH12 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.全熱, CalcTimeType.夏期_12) ?? 0, 0);
                    dc.SummerTH14 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.全熱, CalcTimeType.夏期_14) ?? 0, 0);
                    dc.SummerTH16 = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.全熱, CalcTimeType.夏期_16) ?? 0, 0);
                    dc.WinterTH = LoadValueDc.getComma(loadTotal.Total.Value(HeatType.全熱, CalcTimeType.冬期) ?? 0, 0);
                    break;
                case ValueItemType.単位負荷_室内:
                    dc.SummerTH09 = LoadValueDc.getComma(loadTotal.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_9) ?? 0, 0);
                    dc.SummerTH12 = LoadValueDc.getComma(loadTotal.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_12) ?? 0, 0);
                    dc.SummerTH14 = LoadValueDc.getComma(loadTotal.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_14) ?? 0, 0);
                    dc.SummerTH16 = LoadValueDc.getComma(loadTotal.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_16) ?? 0, 0);
                    dc.WinterTH = LoadValueDc.getComma(loadTotal.IndoorUnit(HeatType.全熱, CalcTimeType.冬期) ?? 0, 0);
                    break;
                case ValueItemType.単位負荷_合計:
                    dc.SummerTH09 = LoadValueDc.getComma(loadTotal.TotalUnit(HeatType.全熱, CalcTimeType.夏期_9) ?? 0, 0);
                    dc.SummerTH12 = LoadValueDc.getComma(loadTotal.TotalUnit(HeatType.全熱, CalcTimeType.夏期_12) ?? 0, 0);
                    dc.SummerTH14 = LoadValueDc.getComma(loadTotal.TotalUnit(HeatType.全熱, CalcTimeType.夏期_14) ?? 0, 0);
                    dc.SummerTH16 = LoadValueDc.getComma(loadTotal.TotalUnit(HeatType.全熱, CalcTimeType.夏期_16) ?? 0, 0);
                    dc.WinterTH = LoadValueDc.getComma(loadTotal.TotalUnit(HeatType.全熱, CalcTimeType.冬期) ?? 0, 0);
                    break;
            }
            // The peak summer time always comes from the absolute Total, even when unit loads are
            // being shown.
            dc.SummerTHMaxTime = loadTotal.Total.SummerTHMaxTime();
            dc.IsGroupEnd = true;
            loadValue.Add(dc);
            foreach (ZoneLoadValueByCategory loadCategory in outline.ZoneLoad.LoadCategory)
            {
                dc = new LoadValueDc();
                // The 合計 category is skipped because the zone total was already emitted as the
                // first row from LoadTotal. Emitting it here would duplicate that row.
                if (loadCategory.LoadTotalCategory != LoadTotalType.合計)
                {
                    dc.Name = Constant.LoadTotals[loadCategory.LoadTotalCategory].Name;
                    switch (valueItem)
                    {
                        case ValueItemType.負荷合計:
                            dc.SummerSH09 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.顕熱, CalcTimeType.夏期_9) ?? 0, 0);
                            dc.SummerSH12 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.顕熱, CalcTimeType.夏期_12) ?? 0, 0);
                            dc.SummerSH14 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.顕熱, CalcTimeType.夏期_14) ?? 0, 0);
                            dc.SummerSH16 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.顕熱, CalcTimeType.夏期_16) ?? 0, 0);
                            dc.SummerLH09 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.潜熱, CalcTimeType.夏期_9) ?? 0, 0);
                            dc.SummerLH12 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.潜熱, CalcTimeType.夏期_12) ?? 0, 0);
                            dc.SummerLH14 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.潜熱, CalcTimeType.夏期_14) ?? 0, 0);
                            dc.SummerLH16 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.潜熱, CalcTimeType.夏期_16) ?? 0, 0);
                            dc.SummerTH09 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.全熱, CalcTimeType.夏期_9) ?? 0, 0);
                            dc.SummerTH12 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.全熱, CalcTimeType.夏期_12) ?? 0, 0);
                            dc.SummerTH14 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.全熱, CalcTimeType.夏期_14) ?? 0, 0);
                            dc.SummerTH16 = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.全熱, CalcTimeType.夏期_16) ?? 0, 0);
                            dc.WinterTH = LoadValueDc.getComma(loadCategory.LoadValue.Total.Value(HeatType.全熱, CalcTimeType.冬期) ?? 0, 0);
                            break;
                        case ValueItemType.単位負荷_室内:
                            dc.SummerTH09 = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_9) ?? 0, 0);
                            dc.SummerTH12 = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_12) ?? 0, 0);
                            dc.SummerTH14 = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_14) ?? 0, 0);
                            dc.SummerTH16 = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_16) ?? 0, 0);
                            dc.WinterTH = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.冬期) ?? 0, 0);
                            break;
                        case ValueItemType.単位負荷_合計:
                            dc.SummerTH09 = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.夏期_9) ?? 0, 0);
                            dc.SummerTH12 = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.夏期_12) ?? 0, 0);
                            dc.SummerTH14 = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.夏期_14) ?? 0, 0);
                            dc.SummerTH16 = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.夏期_16) ?? 0, 0);
                            dc.WinterTH = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.冬期) ?? 0, 0);
                            break;
                    }
                    dc.SummerTHMaxTime = loadCategory.LoadValue.Total.SummerTHMaxTime();
                    dc.IsGroupEnd = true;
                    loadValue.Add(dc);
                }
            }
            // Every row was marked as a group end, so the last one is cleared. The list always
            // holds at least the total row, so Last() cannot fail here.
            loadValue.Last().IsGroupEnd = false;
            return loadValue;
        }

        /// <summary>
        /// ゾーン種別別負荷を取得する
        /// </summary>
        /// <param name="outline"></param>
        /// <param name="type"></param>
        /// <param name="maxTime"></param>
        /// <returns></returns>
        static public List<LoadValueDc> GetZoneTypeLoad(OutlineDC outline, LoadTotalType type, ref CalcTimeType maxTime)
        {
            // Yields at most five rows: indoor, indoor per unit area, outdoor air, total, and
            // total per unit area. The outdoor-air row appears only for some types.
            List<LoadValueDc> loadValue = new List<LoadValueDc>();
            ZoneLoadTotalValue loadTotalValue = null;
            // For 合計, the zone's aggregated LoadTotal is used. Any other type is looked up among
            // the categories, and a missing category gives null.
            if (type == LoadTotalType.合計)
            {
                loadTotalValue = outline.ZoneLoad.LoadTotal;
            }
            else
            {
                loadTotalValue = outline.ZoneLoad.LoadCategory.Find(x => x.LoadTotalCategory == type)?.LoadValue;
            }
            // When no data exists, an empty list is returned and the caller's maxTime is left as
            // it was.
            if (loadTotalValue == null)
            {
                return loadValue;
            }

            // Reported back through ref, so the caller learns the peak summer time of the same
            // totals that the rows show.
            maxTime = loadTotalValue.Total.SummerTHMaxTime();
            // 室内負荷
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.室内負荷, loadTotalValue.IndoorLoad));
            // 単位負荷 室内
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.単位負荷_室内, loadTotalValue.IndoorLoad, loadTotalValue.FloorArea));
            // Closes the indoor group made of the absolute row and its per-area row.
            loadValue.Last().IsGroupEnd = true;

            // 外気負荷
            if (type == LoadTotalType.合計
                || type == LoadTotalType.内部_外気 || type == LoadTotalType.外気 || type == LoadTotalType.内部 || type == LoadTotalType.外皮_内部)
            {
                // Only 合計, 内部_外気, 外気, 内部 and 外皮_内部 get an outdoor-air row. The room breakdown uses
                // a narrower list that leaves out 内部 and 外皮_内部.
                loadValue.Add(new LoadValueDc(LoadValueDc.RowType.外気負荷, loadTotalValue.OutdoorAirLoad));
                loadValue.Last().IsGroupEnd = true;
            }
            // 負荷合計
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.負荷合計, loadTotalValue.Total));
            // 単位負荷　合計
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.単位負荷_合計, loadTotalValue.Total, loadTotalValue.FloorArea));

            return loadValue;
        }

        /// <summary>
        /// 室負荷を取得する
        /// </summary>
        /// <param name="outline"></param>
        /// <param name="valueItem"></param>
        /// <returns></returns>
        static public List<LoadValueDc> GetRoomLoad(OutlineDC outline, ValueItemType valueItem)
        {
            // Unlike GetZoneLoad, there is no separate total row. Every category, including 合計 if
            // present, becomes a row in LoadCategory order.
            List<LoadValueDc> loadValue = new List<LoadValueDc>();
            var loadCategorys = outline.RoomLoad.LoadCategory;
            // A null category list means no room data, so an empty list is returned.
            if (loadCategorys == null)
            {
                return loadValue;
            }
            foreach (var loadCategory in loadCategorys)
            {
                LoadValueDc dc = new LoadValueDc();
                dc.Name = Constant.LoadTotals[loadCategory.LoadTotalCategory].Name;
                // The column selection matches GetZoneLoad: three heat kinds for 負荷合計, and total
                // heat only for the unit loads. Here the readings are passed to getComma without a
                // null-to-zero fallback.
                switch (valueItem)
                {
                    case ValueItemType.負荷合計:
                        dc.SummerSH09 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.顕熱, CalcTimeType.夏期_9), 0);
                        dc.SummerSH12 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.顕熱, CalcTimeType.夏期_12), 0);
                        dc.SummerSH14 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.顕熱, CalcTimeType.夏期_14), 0);
                        dc.SummerSH16 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.顕熱, CalcTimeType.夏期_16), 0);
                        dc.SummerLH09 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.潜熱, CalcTimeType.夏期_9), 0);
                        dc.SummerLH12 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.潜熱, CalcTimeType.夏期_12), 0);
                        dc.SummerLH14 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.潜熱, CalcTimeType.夏期_14), 0);
                        dc.SummerLH16 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.潜熱, CalcTimeType.夏期_16), 0);
                        dc.SummerTH09 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.全熱, CalcTimeType.夏期_9), 0);
                        dc.SummerTH12 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.全熱, CalcTimeType.夏期_12), 0);
                        dc.SummerTH14 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.全熱, CalcTimeType.夏期_14), 0);
                        dc.SummerTH16 = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.全熱, CalcTimeType.夏期_16), 0);
                        dc.WinterTH = LoadValueDc.getComma(loadCategory.LoadValue.LoadTotal.Value(HeatType.全熱, CalcTimeType.冬期), 0);
                        break;
                    case ValueItemType.単位負荷_室内:
                        dc.SummerTH09 = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_9), 0);
                        dc.SummerTH12 = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_12), 0);
                        dc.SummerTH14 = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_14), 0);
                        dc.SummerTH16 = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_16), 0);
                        dc.WinterTH = LoadValueDc.getComma(loadCategory.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.冬期), 0);
                        break;
                    case ValueItemType.単位負荷_合計:
                        dc.SummerTH09 = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.夏期_9), 0);
                        dc.SummerTH12 = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.夏期_12), 0);
                        dc.SummerTH14 = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.夏期_14), 0);
                        dc.SummerTH16 = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.夏期_16), 0);
                        dc.WinterTH = LoadValueDc.getComma(loadCategory.LoadValue.TotalUnit(HeatType.全熱, CalcTimeType.冬期), 0);
                        break;
                }
                // The peak time comes from the category's absolute LoadTotal, whatever valueItem
                // selects.
                dc.SummerTHMaxTime = loadCategory.LoadValue.LoadTotal.SummerTHMaxTime();
                dc.IsGroupEnd = true;
                loadValue.Add(dc);
            }
            // Clears the group-end mark on the last category row. An empty but non-null
            // LoadCategory leaves the list empty, and then there is no row to clear.
            if (loadValue.Count > 0)
            {
                loadValue.Last().IsGroupEnd = false;
            }
            return loadValue;
        }

        /// <summary>
        /// 室種別別負荷を取得する
        /// </summary>
        /// <param name="outline"></param>
        /// <param name="type"></param>
        /// <param name="maxTime"></param>
        /// <returns></returns>
        static public List<LoadValueDc> GetRoomTypeLoad(OutlineDC outline, LoadTotalType type, ref CalcTimeType maxTime)
        {
            List<LoadValueDc> loadValue = new List<LoadValueDc>();
            // The null-conditional chain returns an empty list when LoadCategory is null or has no
            // entry for the type. Unlike the zone version, 合計 is looked up as an ordinary
            // category.
            RoomLoadTotalValue loadTotalValue = outline.RoomLoad.LoadCategory?.Find(x => x.LoadTotalCategory == type)?.LoadValue;
            if (loadTotalValue == null)
            {
                return loadValue;
            }
            // maxTime is changed only when the category exists, as in GetZoneTypeLoad.
            maxTime = loadTotalValue.LoadTotal.SummerTHMaxTime();
            // A section label is placed only on the first row of its section and then cleared. The
            // rows after it carry an empty group, so the label shows once per section.
            string group = "";
            string name = "";
            if (loadTotalValue.StructureLoad.Count > 0)
            {
                group = "構造体負荷・ガラス面通過熱負荷";
                foreach (var load in loadTotalValue.StructureLoad)
                {
                    // The structure name is null when ReadStructure finds nothing, and the row is
                    // still added with that null name.
                    name = BindManager.Get(string.Empty).DocData.ReadStructure(load.StructureID)?.Name;
                    loadValue.Add(new LoadValueDc(group, load.Direction, name, load.LoadValue));
                    group = "";
                }
                // Last() is safe because the Count > 0 guard guarantees at least one structure row
                // was added.
                loadValue.Last().IsGroupEnd = true;
            }
            if (loadTotalValue.GlassSurfaceLoad.Count > 0)
            {
                group = "ガラス面日射負荷";
                foreach (GlassSurfaceLoad item in loadTotalValue.GlassSurfaceLoad)
                {
                    // The name is resolved by searching the Structures list directly rather than
                    // through ReadStructure. A missing ID again yields a null name.
                    name = BindManager.Get(string.Empty).DocData.Structures.Find(x => x.ID == item.StructureID)?.Name;
                    loadValue.Add(new LoadValueDc(group, item.Direction, name, item.LoadValue));
                    group = "";
                }
                loadValue.Last().IsGroupEnd = true;
            }

            // The lighting, human and other rows are shown only for 合計, 内部_外気, 内部 and 外皮_内部, and
            // they close as one group.
            if (type == LoadTotalType.合計
                || type == LoadTotalType.内部_外気 || type == LoadTotalType.内部
                || type == LoadTotalType.外皮_内部)
            {
                loadValue.Add(new LoadValueDc("照明負荷", null, null, loadTotalValue.LightingLoad));
                loadValue.Add(new LoadValueDc("人体負荷", null, null, loadTotalValue.HumanLoad));
                loadValue.Add(new LoadValueDc("その他負荷", null, null, loadTotalValue.OtherLoad.LoadValue));
                loadValue.Last().IsGroupEnd = true;
            }

            // The room is read by the RoomID stored in the load. The condition below reads its
            // fields without a null check.
            var room = BindManager.Get(string.Empty).DocData.ReadRoom(outline.RoomLoad.RoomID);
            // The sash draft row needs three things: at least one sash entry, a room set to 計算する,
            // and a nonzero sash draft volume in summer or winter. If either season is nonzero the
            // row is shown, but only the first entry's value.
            if ((loadTotalValue.DraftLoadSash.Count > 0 && room.DraftLoadSashCalcCategory == SashDraftCalcType.計算する)
                        && (RoomDc.GetSashDraftVolume(room.ID, SeasonType.夏期) != 0 || RoomDc.GetSashDraftVolume(room.ID, SeasonType.冬期) != 0))
            {
                loadValue.Add(new LoadValueDc("すきま風負荷(窓サッシ)", null, null, loadTotalValue.DraftLoadSash[0].LoadValue));
                loadValue.Last().IsGroupEnd = true;
            }

            // The subtotal and its correction coefficient form one group, which is followed by the
            // corrected indoor total.
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.室内負荷小計, loadTotalValue.IndoorLoadSubtotal));
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.補正係数, loadTotalValue.Coefficient));
            loadValue.Last().IsGroupEnd = true;
            // A null floor area becomes 0 and is shared by both per-area rows. How a zero area is
            // divided is left to the LoadValueDc constructor.
            decimal floorArea = loadTotalValue.FloorArea ?? 0.0M;
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.室内負荷合計, loadTotalValue.IndoorLoadTotal));
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.単位負荷_室内, loadTotalValue.IndoorLoadTotal, floorArea));
            loadValue.Last().IsGroupEnd = true;

            // The outdoor-air row here is limited to 合計, 内部_外気 and 外気.
            if (type == LoadTotalType.合計 || type == LoadTotalType.内部_外気 || type == LoadTotalType.外気)
            {
                loadValue.Add(new LoadValueDc(LoadValueDc.RowType.外気負荷, loadTotalValue.OutdoorAirLoad));
                loadValue.Last().IsGroupEnd = true;
            }
            // The final total and per-area total rows get no group-end mark, so the list ends
            // without a closing separator.
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.負荷合計, loadTotalValue.LoadTotal));
            loadValue.Add(new LoadValueDc(LoadValueDc.RowType.単位負荷_合計, loadTotalValue.LoadTotal, floorArea));
            return loadValue;
        }
    }
}

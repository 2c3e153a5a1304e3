/*
 * Turns an AlmDocument into CSV text for a room-by-room load summary. The output is one version
 * record, one property record, then for each zone a system record followed by one row per room
 * copy, with a single item-name row and unit row after the first system record. Each room row has
 * 77 columns: 33 fixed room and internal-load columns, then four 11-column blocks for exterior
 * loads by direction. Load columns come from summing a room's structure, glass, lighting, human,
 * other and draft loads into an internal total or per-direction exterior totals. These totals are
 * instance fields that setLoadInfo resets and the target and addLoad helpers fill.
 */
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.CSV
{
    /// <summary>
    /// Only doc is set at construction; roomNumberCount, innerLoad and outerLoads are working
    /// fields overwritten during each GetCSV call, so calls on one instance share them.
    /// </summary>
    public class AcLoadCSV
    {
        /// <summary>
        /// バージョンレコードの項目
        /// </summary>
        private enum VersionItems
        {
            /// <summary>
            /// Member values double as column indexes in the version record, so declaration order
            /// is output column order.
            /// </summary>
            APP名,
            バージョン,
        }

        /// <summary>
        /// 物件情報レコードの項目
        /// </summary>
        private enum PropertyItems
        {
            /// <summary>
            /// Member values are the column indexes of the property record.
            /// </summary>
            建物名,
            所在地,
            用途,
            構造,
        }

        /// <summary>
        /// 系統情報レコードの項目
        /// </summary>
        private enum SystemItems
        {
            /// <summary>
            /// Member values are the column indexes of the system record: name first, room count
            /// second.
            /// </summary>
            系統名,
            室数,
        }

        /// <summary>
        /// 室データレコードの項目
        /// </summary>
        private enum RoomItems
        {
            /// <summary>
            /// Member values are room-row column indexes 0 to 33; inserting or reordering members
            /// shifts every column and the exterior-block offsets derived from 外皮方位.
            /// </summary>
            階,
            室記号,
            室名,
            面積,
            天井高,
            室容積,
            夏期屋内乾球温度,
            夏期屋内絶対湿度,
            冬期屋内乾球温度,
            冬期屋内絶対湿度,
            計算区分,
            人員密度,
            人員,
            一人あたりの必要外気量,
            空調機外気量,
            夏期全熱交換効率,
            冬期全熱交換効率,
            冬期すきま風量,
            冬期換気扇風量,
            冬期換気扇全熱交換効率,
            空調機は外気を直接吸い込まない,
            換気扇の外気条件を変更する,
            冬期換気扇絶対湿度,
            内部9時冷房顕熱負荷,
            内部12時冷房顕熱負荷,
            内部14時冷房顕熱負荷,
            内部16時冷房顕熱負荷,
            内部9時冷房潜熱負荷,
            内部12時冷房潜熱負荷,
            内部14時冷房潜熱負荷,
            内部16時冷房潜熱負荷,
            内部暖房顕熱負荷,
            内部暖房潜熱負荷,
            /// <summary>
            /// Value 33 is also the first column of exterior block 0; it is counted inside each
            /// OuterLoad block, which is why getRoomItemCount subtracts one RoomItems member.
            /// </summary>
            外皮方位,
            //外皮9時冷房顕熱負荷以降はOuterLoadEnumに繰り返し定義する
        }

        /// <summary>
        /// 外皮負荷レコードの項目
        /// </summary>
        private enum OuterLoad
        {
            /// <summary>
            /// Offsets within one 11-column exterior block; block i starts at column 33 + i × 11,
            /// so four blocks cover columns 33 to 76.
            /// </summary>
            外皮方位,
            外皮9時冷房顕熱負荷,
            外皮12時冷房顕熱負荷,
            外皮14時冷房顕熱負荷,
            外皮16時冷房顕熱負荷,
            外皮9時冷房潜熱負荷,
            外皮12時冷房潜熱負荷,
            外皮14時冷房潜熱負荷,
            外皮16時冷房潜熱負荷,
            外皮暖房顕熱負荷,
            外皮暖房潜熱負荷,
        }
        /// <summary>
        /// 負荷集計の対象
        /// </summary>
        private enum TargetLoad
        {
            /// <summary> 集計対象 </summary>
            All,
            // 冷房集計対象 
            Summer,
            // 暖房集計対象
            Winter
        }

        /// <summary>
        /// Named after the declaring class through reflection; used only for the start and end
        /// entries in GetCSV.
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType.Name);

        /// <summary>
        /// 内部負荷
        /// </summary>
        private LoadValue innerLoad;

        /// <summary>
        /// 外皮負荷（方位別）
        /// </summary>
        private Dictionary<DirectionTypes, LoadValue> outerLoads;

        /// <summary>
        /// Almドキュメント
        /// </summary>
        private AlmDocument doc;

        /// <summary>
        /// 室番号の件数（同じ室番号かどうかを判定）
        /// </summary>
        private Dictionary<string, int> roomNumberCount;

        /// <summary>
        /// CSVのカンマ
        /// </summary>
        private string joinChr = ",";

        /// <summary>
        /// 外皮方位の設定数
        /// </summary>
        private int outerMax = 4;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="doc"></param>
        public AcLoadCSV(AlmDocument doc)
        {
            // Nothing else is initialised here: roomNumberCount is created in GetCSV and the load
            // totals in setLoadInfo, so the private builders rely on GetCSV having run.
            this.doc = doc;
        }

        /// <summary>
        /// CSV形式のテキストを生成
        /// </summary>
        public string GetCSV()
        {
            logger.LogInformation(LogUtility.GetStartLog());
            List<string> records = new List<string>();
            // Recreated on every call so room-number suffixes restart for each CSV; setRoomInfo
            // reads it and needs it to exist before getLoadRecords runs.
            roomNumberCount = new Dictionary<string, int>();
            //バージョン
            records.Add(getVersionRecord());
            //物件情報
            records.Add(getPropertyRecord());
            //負荷情報
            records.AddRange(getLoadRecords());
            logger.LogInformation(LogUtility.GetEndLog());
            // Rows are joined with the platform line separator and no trailing newline; version
            // and property rows always come first.
            return string.Join(Environment.NewLine, records); ;
        }

        /// <summary>
        /// バージョン情報レコードを取得
        /// </summary>
        /// <returns></returns>
        private string getVersionRecord()
        {
            // The array length follows the enum member count so each slot maps to one member; the
            // version is the file version's four parts joined by dots, e.g. parts 1, 2, 3 and 4
            // give 1.2.3.4.
            string[] records = new string[Enum.GetValues(typeof(VersionItems)).Length];
            records[(int)VersionItems.APP名] = Constant.AppName;
            records[(int)VersionItems.バージョン] = $"{Constant.AppVersion.FileMajorPart}.{Constant.AppVersion.FileMinorPart}.{Constant.AppVersion.FileBuildPart}.{Constant.AppVersion.FilePrivatePart}";
            return string.Join(joinChr, records);
        }

        /// <summary>
        /// 物件情報レコードを取得
        /// </summary>
        /// <returns></returns>
        private string getPropertyRecord()
        {
            // Four columns in PropertyItems order, each copied from doc.BuildingInfo as it is.
            string[] records = new string[Enum.GetValues(typeof(PropertyItems)).Length];
            records[(int)PropertyItems.建物名] = doc.BuildingInfo.Name;
            records[(int)PropertyItems.所在地] = doc.BuildingInfo.Location;
            records[(int)PropertyItems.用途] = doc.BuildingInfo.Model;
            records[(int)PropertyItems.構造] = doc.BuildingInfo.Construction;
            return string.Join(joinChr, records);
        }

        /// <summary>
        /// 親ゾーン名をつないだ系統名を取得
        /// </summary>
        /// <param name="zoneID"></param>
        /// <returns></returns>
        private string getZoneName(int zoneID)
        {
            // Walks from the given zone up through ParentID, inserting each name at the front so
            // the outermost name comes first. The loop stops once the parent ID is 1 or less, so
            // zone 1 is only named when it is the starting zone. Example: zone 5 with parent 3,
            // whose parent is 1, yields "name3 name5".
            var names = new List<string>();
            int id = zoneID;
            do
            {
                var zone = doc.ReadZone(id);
                if (zone == null)
                {
                    // A missing zone ends the walk and keeps the names gathered so far; an unknown
                    // starting ID gives an empty string.
                    break;
                }
                names.Insert(0, zone.Name);
                id = zone.ParentID;
            } while (id > 1);
            return string.Join(" ", names);
        }


        /// <summary>
        /// 外皮負荷の方位の設定
        /// </summary>
        /// <param name="zoneID"></param>
        /// <returns></returns>
        private List<DirectionTypes> getOuterDirections(int zoneID)
        {
            // Returns, in order, the directions that get their own exterior blocks in this zone's
            // room rows; an empty list sends every load of the zone's rooms to the internal
            // columns.
            var directions = new List<DirectionTypes>();
            var zone = doc.ReadZone(zoneID);

            if (zone == null) return directions;

            //「室毎の負荷を集計する」または「結果表示しない」場合は外皮方位は設定しない
            if (zone.RoomLoadTotalCategory == RoomLoadTotalType.All || zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮内部_外気)
            {
                // Both of these categories give no exterior blocks, so all loads count as
                // internal.
                return directions;
            }

            //「室毎の負荷をゾーンで合算する」場合、設定されている方位を抽出
            foreach (var item in Enum.GetValues(typeof(DirectionTypes)))
            {
                // Candidates are taken in DirectionTypes value order, which becomes the block
                // order when four or fewer are set.
                if (zone.OtherTotalDirection((DirectionTypes)item))
                {
                    directions.Add((DirectionTypes)item);
                }
            }

            //方位設定数が4以下⇒そのまま採用
            if (directions.Count() <= outerMax) return directions;

            //方位設定数が4より大きい場合、負荷の最大値の大きい上位4方位が採用される
            directions.Clear();
            // With more than four set, the list is rebuilt from the zone's load data rather than
            // from the flags above; if no zone load is found the result is empty.
            var zoneLoad = doc.ReadZoneLoad(zoneID);
            if (zoneLoad != null)
            {
                var maxLoad = new Dictionary<DirectionTypes, decimal>();
                foreach (var categoryLoadValue in zoneLoad.LoadCategory)
                {
                    // Constant.LoadTotals maps each category to a default entry; only entries that
                    // carry a Direction take part in the ranking.
                    var defaultCategory = Constant.LoadTotals[categoryLoadValue.LoadTotalCategory];

                    if (defaultCategory.Direction.HasValue)
                    {
                        // The ranking value is the largest of the summer totals at 9, 12, 14 and
                        // 16 o'clock and the winter total, nulls read as 0; e.g. 500, 800, 650,
                        // 400 and winter 900 rank that direction at 900.
                        decimal maxSummerLoad = categoryLoadValue.LoadValue.Total.SummerTH.At09.GetValueOrDefault();
                        maxSummerLoad = Math.Max(maxSummerLoad, categoryLoadValue.LoadValue.Total.SummerTH.At12.GetValueOrDefault());
                        maxSummerLoad = Math.Max(maxSummerLoad, categoryLoadValue.LoadValue.Total.SummerTH.At14.GetValueOrDefault());
                        maxSummerLoad = Math.Max(maxSummerLoad, categoryLoadValue.LoadValue.Total.SummerTH.At16.GetValueOrDefault());
                        maxSummerLoad = Math.Max(maxSummerLoad, categoryLoadValue.LoadValue.Total.WinterTH.GetValueOrDefault());
                        // If several categories share a direction, the later one overwrites the
                        // earlier value instead of adding to it.
                        maxLoad[defaultCategory.Direction.Value] = maxSummerLoad;
                    }
                }
                // Directions are taken from the highest value down and the loop stops at four;
                // OrderByDescending is stable, so ties keep their dictionary enumeration order.
                var loadSortDesc = maxLoad.OrderByDescending(x => x.Value);
                foreach (var item in loadSortDesc)
                {
                    directions.Add(item.Key);
                    if (directions.Count() >= outerMax) break;
                }
            }
            return directions;
        }

        /// <summary>
        /// 負荷総括書のレコードを取得
        /// </summary>
        /// <returns></returns>
        private List<string> getLoadRecords()
        {
            // Groups rows by ZoneID: the first room seen for a zone fixes its system name and
            // exterior directions, and later rooms of that zone reuse them.
            var loadDatas = new Dictionary<int, LoadData>();

            // ViewOrder sets both the row order within a zone and the order in which
            // roomNumberCount sees room numbers.
            var rooms = doc.Rooms.OrderBy(x => x.ViewOrder);
            foreach (var room in rooms)
            {
                //系統名（親ゾーンの室名をつなげたもの）
                if (!loadDatas.ContainsKey(room.ZoneID))
                {
                    string zoneName = getZoneName(room.ZoneID);
                    var directions = getOuterDirections(room.ZoneID);
                    loadDatas.Add(room.ZoneID, new LoadData(zoneName, directions));
                }
                var loadData = loadDatas[room.ZoneID];
                // A null RoomCount counts as 0; the system record's room count is the sum over its
                // rooms, e.g. counts 2, null and 3 give 5.
                loadData.RoomCount += room.RoomCount ?? 0;

                //室数分の室レコードを作成
                for (int roomCount = 0; roomCount < (room.RoomCount ?? 0); roomCount++)
                {
                    // One row per room copy, each passed through setRoomInfo, so three copies of
                    // room 101 come out as 101, 101-2 and 101-3. A room with count 0 adds no rows,
                    // but its zone still gets a system record.
                    string roomRecord = getRoomRecord(room, loadData.OuterDirections);
                    loadData.Rooms.Add(roomRecord);
                }
            }

            var records = new List<string>();
            // Stays false until the headers are written, so the item-name and unit rows appear
            // once, after the first system record only.
            var first = false;
            // Zones are written in the dictionary's enumeration order, each as its system record
            // followed by its rows.
            foreach (var loadData in loadDatas.Values)
            {
                //系統記録
                records.Add(getSystemRecord(loadData));
                //項目名、単位の見出し記録
                if (!first)
                {
                    records.Add(getItemNameRecord());
                    records.Add(getUnitRecord());
                    first = true;
                }
                //室記録
                records.AddRange(loadData.Rooms);
            }

            return records;
        }

        /// <summary>
        /// 系統情報レコードを取得
        /// </summary>
        /// <param name="loadData"></param>
        /// <returns></returns>
        private string getSystemRecord(LoadData loadData)
        {
            // Two columns: the joined zone name and the summed room count.
            string[] records = new string[Enum.GetValues(typeof(SystemItems)).Length];
            records[(int)SystemItems.系統名] = loadData.ZoneName;
            records[(int)SystemItems.室数] = loadData.RoomCount.ToString();
            return string.Join(joinChr, records);
        }

        /// <summary>
        /// 室データレコードのアイテム数を取得
        /// </summary>
        /// <returns></returns>
        private int getRoomItemCount()
        {
            //外皮方位は繰り返しがあるので別途方位数を掛ける
            return Enum.GetValues(typeof(RoomItems)).Length - 1 + (Enum.GetValues(typeof(OuterLoad)).Length * outerMax);
        }

        /// <summary>
        /// 室・外皮負荷レコードの項目名を取得
        /// </summary>
        /// <returns></returns>
        private string getItemNameRecord()
        {
            // Sized by getRoomItemCount (33 + 11 × 4 = 77); every slot is filled, so the header
            // has the same column count as the room rows.
            string[] records = new string[getRoomItemCount()];
            records[(int)RoomItems.階] = "階";
            records[(int)RoomItems.室記号] = "室記号";
            records[(int)RoomItems.室名] = "室名";
            records[(int)RoomItems.面積] = "面積";
            records[(int)RoomItems.天井高] = "天井高";
            records[(int)RoomItems.室容積] = "室容積";
            records[(int)RoomItems.夏期屋内乾球温度] = "夏期DB";
            records[(int)RoomItems.夏期屋内絶対湿度] = "夏期x";
            records[(int)RoomItems.冬期屋内乾球温度] = "冬期DB";
            records[(int)RoomItems.冬期屋内絶対湿度] = "冬期x";
            records[(int)RoomItems.計算区分] = "計算区分";
            records[(int)RoomItems.人員密度] = "人員密度";
            records[(int)RoomItems.人員] = "人員";
            records[(int)RoomItems.一人あたりの必要外気量] = "単位外気量";
            records[(int)RoomItems.空調機外気量] = "空調機外気量";
            records[(int)RoomItems.夏期全熱交換効率] = "夏期全熱交換効率";
            records[(int)RoomItems.冬期全熱交換効率] = "冬期全熱交換効率";
            records[(int)RoomItems.冬期すきま風量] = "冬期隙間風";
            records[(int)RoomItems.冬期換気扇風量] = "冬期換気扇";
            records[(int)RoomItems.冬期換気扇全熱交換効率] = "全熱交換効率";
            records[(int)RoomItems.空調機は外気を直接吸い込まない] = "空調機外気0";
            records[(int)RoomItems.換気扇の外気条件を変更する] = "換気扇外気条件変更";
            records[(int)RoomItems.冬期換気扇絶対湿度] = "冬期換気扇x";
            // The four hour labels repeat for the sensible and then the latent columns, so only
            // position tells them apart.
            records[(int)RoomItems.内部9時冷房顕熱負荷] = "9時";
            records[(int)RoomItems.内部12時冷房顕熱負荷] = "12時";
            records[(int)RoomItems.内部14時冷房顕熱負荷] = "14時";
            records[(int)RoomItems.内部16時冷房顕熱負荷] = "16時";
            records[(int)RoomItems.内部9時冷房潜熱負荷] = "9時";
            records[(int)RoomItems.内部12時冷房潜熱負荷] = "12時";
            records[(int)RoomItems.内部14時冷房潜熱負荷] = "14時";
            records[(int)RoomItems.内部16時冷房潜熱負荷] = "16時";
            records[(int)RoomItems.内部暖房顕熱負荷] = "顕熱";
            records[(int)RoomItems.内部暖房潜熱負荷] = "潜熱";
            // Each block gets the same labels except the direction heading, numbered from 1 (外皮方位1
            // to 外皮方位4); block i starts at 33 + i × 11, e.g. block 2 at column 55.
            for (int i = 0; i < outerMax; i++)
            {
                //外皮方位以降を繰り返し
                int j = (int)RoomItems.外皮方位 + (i * Enum.GetValues(typeof(OuterLoad)).Length);
                records[j + (int)OuterLoad.外皮方位] = "外皮方位" + (i + 1);
                records[j + (int)OuterLoad.外皮9時冷房顕熱負荷] = "9時";
                records[j + (int)OuterLoad.外皮12時冷房顕熱負荷] = "12時";
                records[j + (int)OuterLoad.外皮14時冷房顕熱負荷] = "14時";
                records[j + (int)OuterLoad.外皮16時冷房顕熱負荷] = "16時";
                records[j + (int)OuterLoad.外皮9時冷房潜熱負荷] = "9時";
                records[j + (int)OuterLoad.外皮12時冷房潜熱負荷] = "12時";
                records[j + (int)OuterLoad.外皮14時冷房潜熱負荷] = "14時";
                records[j + (int)OuterLoad.外皮16時冷房潜熱負荷] = "16時";
                records[j + (int)OuterLoad.外皮暖房顕熱負荷] = "顕熱";
                records[j + (int)OuterLoad.外皮暖房潜熱負荷] = "潜熱";
            }
            return string.Join(joinChr, records);
        }

        /// <summary>
        /// 室・外皮負荷レコードの単位を取得
        /// </summary>
        /// <returns></returns>
        private string getUnitRecord()
        {
            // Same 77-slot layout as the item-name row; columns without a unit hold empty strings,
            // internal load columns carry w and the exterior blocks are left empty.
            string[] records = new string[getRoomItemCount()];
            records[(int)RoomItems.階] = "";
            records[(int)RoomItems.室記号] = "";
            records[(int)RoomItems.室名] = "";
            records[(int)RoomItems.面積] = "㎡";
            records[(int)RoomItems.天井高] = "m";
            records[(int)RoomItems.室容積] = "m3";
            records[(int)RoomItems.夏期屋内乾球温度] = "℃";
            records[(int)RoomItems.夏期屋内絶対湿度] = "kg/kg(DA)";
            records[(int)RoomItems.冬期屋内乾球温度] = "℃";
            records[(int)RoomItems.冬期屋内絶対湿度] = "kg/kg(DA)";
            records[(int)RoomItems.計算区分] = "";
            records[(int)RoomItems.人員密度] = "";
            records[(int)RoomItems.人員] = "人";
            records[(int)RoomItems.一人あたりの必要外気量] = "m3/(h・人)";
            records[(int)RoomItems.空調機外気量] = "m3/h";
            records[(int)RoomItems.夏期全熱交換効率] = "%";
            records[(int)RoomItems.冬期全熱交換効率] = "%";
            records[(int)RoomItems.冬期すきま風量] = "m3/h";
            records[(int)RoomItems.冬期換気扇風量] = "m3/h";
            records[(int)RoomItems.冬期換気扇全熱交換効率] = "";
            records[(int)RoomItems.空調機は外気を直接吸い込まない] = "";
            records[(int)RoomItems.換気扇の外気条件を変更する] = "";
            records[(int)RoomItems.冬期換気扇絶対湿度] = "kg/kg(DA)";
            records[(int)RoomItems.内部9時冷房顕熱負荷] = "w";
            records[(int)RoomItems.内部12時冷房顕熱負荷] = "w";
            records[(int)RoomItems.内部14時冷房顕熱負荷] = "w";
            records[(int)RoomItems.内部16時冷房顕熱負荷] = "w";
            records[(int)RoomItems.内部9時冷房潜熱負荷] = "w";
            records[(int)RoomItems.内部12時冷房潜熱負荷] = "w";
            records[(int)RoomItems.内部14時冷房潜熱負荷] = "w";
            records[(int)RoomItems.内部16時冷房潜熱負荷] = "w";
            records[(int)RoomItems.内部暖房顕熱負荷] = "w";
            records[(int)RoomItems.内部暖房潜熱負荷] = "w";
            for (int i = 0; i < outerMax; i++)
            {
                int j = (int)RoomItems.外皮方位 + (i * Enum.GetValues(typeof(OuterLoad)).Length);
                records[j + (int)OuterLoad.外皮方位] = "";
                records[j + (int)OuterLoad.外皮9時冷房顕熱負荷] = "";
                records[j + (int)OuterLoad.外皮12時冷房顕熱負荷] = "";
                records[j + (int)OuterLoad.外皮14時冷房顕熱負荷] = "";
                records[j + (int)OuterLoad.外皮16時冷房顕熱負荷] = "";
                records[j + (int)OuterLoad.外皮9時冷房潜熱負荷] = "";
                records[j + (int)OuterLoad.外皮12時冷房潜熱負荷] = "";
                records[j + (int)OuterLoad.外皮14時冷房潜熱負荷] = "";
                records[j + (int)OuterLoad.外皮16時冷房潜熱負荷] = "";
                records[j + (int)OuterLoad.外皮暖房顕熱負荷] = "";
                records[j + (int)OuterLoad.外皮暖房潜熱負荷] = "";
            }
            return string.Join(joinChr, records);
        }

        /// <summary>
        /// 室・外皮負荷レコードを取得
        /// </summary>
        /// <param name="room"></param>
        /// <param name="outerDirections"></param>
        /// <returns></returns>
        private string getRoomRecord(Room room, List<DirectionTypes> outerDirections)
        {
            // Same 77-slot layout as the headers; setRoomInfo fills columns 0 to 22 and
            // setLoadInfo columns 23 to 76, both writing into this one array.
            string[] record = new string[getRoomItemCount()];

            // Structures are filtered to this room; their order does not change the draft sum. The
            // load is read by room ID, so every copy of a room gets identical load values.
            var roomStructures = doc.RoomStructures.FindAll(x => x.RoomID == room.ID).OrderBy(x => x.ViewOrder);
            var roomLoad = doc.ReadRoomLoad(room.ID);
            setRoomInfo(ref record, room, roomStructures);
            setLoadInfo(ref record, roomLoad, outerDirections);
            return string.Join(joinChr, record);
        }

        /// <summary>
        /// 室情報のレコードを作成
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        private void setRoomInfo(ref string[] record, Room room, IOrderedEnumerable<RoomStructure> roomStructures)
        {
            // Counts each room number across the whole CSV: the first occurrence is written as is,
            // later ones get the count appended, since format "-0" prints a literal hyphen before
            // the digits, e.g. 3 becomes "-3".
            if (roomNumberCount.ContainsKey(room.Number))
            {
                roomNumberCount[room.Number] += 1;
            }
            else
            {
                roomNumberCount[room.Number] = 1;
            }

            record[(int)RoomItems.階] = room.FloorName;
            string number = room.Number;
            if (roomNumberCount[room.Number] > 1)
            {
                number += roomNumberCount[room.Number].ToString("-0");
            }
            record[(int)RoomItems.室記号] = number;
            record[(int)RoomItems.室名] = room.Name;
            // Missing numeric values are written as 0 through GetValueOrDefault, and ToString uses
            // the current culture's number format.
            record[(int)RoomItems.面積] = room.Area.GetValueOrDefault().ToString();
            record[(int)RoomItems.天井高] = room.CeilingHeight.GetValueOrDefault().ToString();
            record[(int)RoomItems.室容積] = room.Volume.GetValueOrDefault().ToString();
            record[(int)RoomItems.夏期屋内乾球温度] = room.IndoorConditionSummerDB.GetValueOrDefault().ToString();
            record[(int)RoomItems.夏期屋内絶対湿度] = room.IndoorConditionSummerX.GetValueOrDefault().ToString();
            record[(int)RoomItems.冬期屋内乾球温度] = room.IndoorConditionWinterDB.GetValueOrDefault().ToString();
            record[(int)RoomItems.冬期屋内絶対湿度] = room.IndoorConditionWinterX.GetValueOrDefault().ToString();
            // Only these three calculation types produce a code; any other value leaves the slot
            // null, which string.Join writes as an empty column.
            switch (room.AirconCalcType)
            {
                case AirconCalcType.冷暖房負荷:
                    record[(int)RoomItems.計算区分] = "1";
                    break;
                case AirconCalcType.冷房負荷のみ:
                    record[(int)RoomItems.計算区分] = "2";
                    break;
                case AirconCalcType.暖房負荷のみ:
                    record[(int)RoomItems.計算区分] = "3";
                    break;
            }
            record[(int)RoomItems.人員密度] = room.HumanLoadPeopleDensity.GetValueOrDefault().ToString();
            record[(int)RoomItems.人員] = room.HumanLoadPeopleCount.GetValueOrDefault().ToString();
            record[(int)RoomItems.一人あたりの必要外気量] = room.OutdoorAirPerPpeople.GetValueOrDefault().ToString();
            record[(int)RoomItems.空調機外気量] = room.OutdoorAirPerRoom.GetValueOrDefault().ToString();
            // When outdoor air is not calculated, both heat-exchange efficiencies are written as 0
            // whatever rates are stored.
            if (room.OutdoorAirIsCalc)
            {
                record[(int)RoomItems.夏期全熱交換効率] = room.OutdoorAirSummerRate.GetValueOrDefault().ToString();
                record[(int)RoomItems.冬期全熱交換効率] = room.OutdoorAirWinterRate.GetValueOrDefault().ToString();
            }
            else
            {
                record[(int)RoomItems.夏期全熱交換効率] = "0";
                record[(int)RoomItems.冬期全熱交換効率] = "0";
            }
            // The draft volume comes from the room's structures; the five fan-related columns
            // after it are always written as 0.
            record[(int)RoomItems.冬期すきま風量] = getDraftWinterAirVolume(room, roomStructures).ToString();
            record[(int)RoomItems.冬期換気扇風量] = "0";
            record[(int)RoomItems.冬期換気扇全熱交換効率] = "0";
            record[(int)RoomItems.空調機は外気を直接吸い込まない] = "0";
            record[(int)RoomItems.換気扇の外気条件を変更する] = "0";
            record[(int)RoomItems.冬期換気扇絶対湿度] = "0";
        }

        /// <summary>
        /// 冬期のすきま風量を集計
        /// </summary>
        /// <param name="room"></param>
        /// <param name="roomStructures"></param>
        /// <returns></returns>
        private decimal getDraftWinterAirVolume(Room room, IOrderedEnumerable<RoomStructure> roomStructures)
        {
            // Sums WinterAirVolume over exterior-wall structures whose winter calculation flag is
            // true; other types, false flags and null volumes add nothing, e.g. 12, null and 8
            // give 20, and no match gives 0.
            decimal result = 0;
            foreach (var roomStructure in roomStructures)
            {
                if (roomStructure.StructureType == ComponentTypes.外壁 &&
                    roomStructure.WinterCalcCategory == true)
                {
                    if (roomStructure.WinterAirVolume != null)
                    {
                        result += roomStructure.WinterAirVolume.Value;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 負荷のレコードを作成
        /// </summary>
        /// <param name="record"></param>
        /// <param name="roomLoad"></param>
        /// <param name="outerDirections"></param>
        /// <returns></returns>
        private void setLoadInfo(ref string[] record, RoomLoad roomLoad, List<DirectionTypes> outerDirections)
        {
            //負荷の集計
            innerLoad = new LoadValue();
            // These totals are read by getTargetOfOuter and getTargetOfAggregation, so they are
            // reset per room before any addLoad. Each selected direction is added with a null
            // value: the key marks it eligible and fixes its slot order, and a LoadValue is only
            // created once a load reaches it.
            outerLoads = new Dictionary<DirectionTypes, LoadValue>();
            foreach (var direction in outerDirections)
            {
                outerLoads[direction] = null;
            }

            // A structure load goes to its direction's exterior total when its type is in the
            // exterior range and the direction is selected, otherwise to the internal total.
            foreach (var componernt in roomLoad.LoadTotal.StructureLoad)
            {
                var target = getTargetOfAggregation(componernt.Direction, componernt.StructureTypeID);
                addLoad(target, componernt.LoadValue);
            }
            foreach (var surface in roomLoad.LoadTotal.GlassSurfaceLoad)
            {
                // Glass surfaces are routed as exterior walls, so only their direction decides the
                // target.
                var target = getTargetOfAggregation(surface.Direction, ComponentTypes.外壁);
                addLoad(target, surface.LoadValue);
            }
            // Lighting, human and other loads always go to the internal total.
            addLoad(innerLoad, roomLoad.LoadTotal.LightingLoad);
            addLoad(innerLoad, roomLoad.LoadTotal.HumanLoad);
            addLoad(innerLoad, roomLoad.LoadTotal.OtherLoad.LoadValue);

            //隙間風は外皮負荷の冷房と暖房に分けて計上する
            foreach (var draftLoad in roomLoad.LoadTotal.DraftLoadRoomStructure)
            {
                // Null draft entries are skipped.
                if (draftLoad == null) continue;
                var target = getTargetOfOuter(draftLoad.Direction);
                if (target != null)
                {
                    // For a selected direction, summer values and the winter sensible load go to
                    // that direction, while the winter latent load goes to the internal total;
                    // e.g. WinterSH 300 and WinterLH 80 add 300 to the exterior WinterSH and
                    // WinterTH and 80 to the internal WinterLH and WinterTH.
                    addLoad(target, draftLoad.LoadValue, TargetLoad.Summer);
                    // The other winter field is set to 0 rather than null, so the receiving
                    // total's field becomes at least 0 instead of staying null.
                    var winterLoad = new LoadValue()
                    {
                        WinterSH = draftLoad.LoadValue.WinterSH,
                        WinterLH = 0,
                        WinterTH = draftLoad.LoadValue.WinterSH
                    };
                    addLoad(target, winterLoad, TargetLoad.Winter);
                    winterLoad = new LoadValue()
                    {
                        WinterSH = 0,
                        WinterLH = draftLoad.LoadValue.WinterLH,
                        WinterTH = draftLoad.LoadValue.WinterLH
                    };
                    addLoad(innerLoad, winterLoad, TargetLoad.Winter);
                }
                else
                {
                    // Draft loads from unselected directions go to the internal total whole,
                    // summer and winter alike.
                    addLoad(innerLoad, draftLoad.LoadValue);
                }
            }

            //集計後の負荷に係数を掛ける
            var cooeff = roomLoad.LoadTotal.Coefficient;
            // Only the summer sensible value at each hour and the winter sensible value go through
            // CalcUtility.MultValue with the matching coefficient; latent and total values keep
            // their summed figures.
            innerLoad.SummerSH.At09 = CalcUtility.MultValue(innerLoad.SummerSH.At09, cooeff.SummerSH.At09, 0);
            innerLoad.SummerSH.At12 = CalcUtility.MultValue(innerLoad.SummerSH.At12, cooeff.SummerSH.At12, 0);
            innerLoad.SummerSH.At14 = CalcUtility.MultValue(innerLoad.SummerSH.At14, cooeff.SummerSH.At14, 0);
            innerLoad.SummerSH.At16 = CalcUtility.MultValue(innerLoad.SummerSH.At16, cooeff.SummerSH.At16, 0);
            innerLoad.WinterSH = CalcUtility.MultValue(innerLoad.WinterSH, cooeff.WinterSH, 0);
            foreach (var outerLoad in outerLoads.Values)
            {
                // Directions that received no load are still null and are skipped here.
                if (outerLoad != null)
                {
                    outerLoad.SummerSH.At09 = CalcUtility.MultValue(outerLoad.SummerSH.At09, cooeff.SummerSH.At09, 0);
                    outerLoad.SummerSH.At12 = CalcUtility.MultValue(outerLoad.SummerSH.At12, cooeff.SummerSH.At12, 0);
                    outerLoad.SummerSH.At14 = CalcUtility.MultValue(outerLoad.SummerSH.At14, cooeff.SummerSH.At14, 0);
                    outerLoad.SummerSH.At16 = CalcUtility.MultValue(outerLoad.SummerSH.At16, cooeff.SummerSH.At16, 0);
                    outerLoad.WinterSH = CalcUtility.MultValue(outerLoad.WinterSH, cooeff.WinterSH, 0);
                }
            }

            //内部負荷レコード
            record[(int)RoomItems.内部9時冷房顕熱負荷] = innerLoad.SummerSH.At09.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部12時冷房顕熱負荷] = innerLoad.SummerSH.At12.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部14時冷房顕熱負荷] = innerLoad.SummerSH.At14.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部16時冷房顕熱負荷] = innerLoad.SummerSH.At16.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部9時冷房潜熱負荷] = innerLoad.SummerLH.At09.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部12時冷房潜熱負荷] = innerLoad.SummerLH.At12.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部14時冷房潜熱負荷] = innerLoad.SummerLH.At14.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部16時冷房潜熱負荷] = innerLoad.SummerLH.At16.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部暖房顕熱負荷] = innerLoad.WinterSH.GetValueOrDefault().ToString();
            record[(int)RoomItems.内部暖房潜熱負荷] = innerLoad.WinterLH.GetValueOrDefault().ToString();

            // i is the next free exterior block; null directions use no block, so filled blocks
            // are packed from block 0 in dictionary enumeration order. E.g. three selected
            // directions with loads in two write blocks 0 and 1, and blocks 2 and 3 are blanked
            // below.
            int i = 0;
            foreach (var load in outerLoads)
            {
                if (load.Value != null)
                {
                    int j = (int)RoomItems.外皮方位 + (i * Enum.GetValues(typeof(OuterLoad)).Length);
                    // The heading is the name from Constant.DirectionTypeName, not the enum value.
                    record[j + (int)OuterLoad.外皮方位] = Constant.DirectionTypeName(load.Key);
                    record[j + (int)OuterLoad.外皮9時冷房顕熱負荷] = load.Value.SummerSH.At09.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮12時冷房顕熱負荷] = load.Value.SummerSH.At12.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮14時冷房顕熱負荷] = load.Value.SummerSH.At14.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮16時冷房顕熱負荷] = load.Value.SummerSH.At16.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮9時冷房潜熱負荷] = load.Value.SummerLH.At09.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮12時冷房潜熱負荷] = load.Value.SummerLH.At12.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮14時冷房潜熱負荷] = load.Value.SummerLH.At14.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮16時冷房潜熱負荷] = load.Value.SummerLH.At16.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮暖房顕熱負荷] = load.Value.WinterSH.GetValueOrDefault().ToString();
                    record[j + (int)OuterLoad.外皮暖房潜熱負荷] = load.Value.WinterLH.GetValueOrDefault().ToString();
                    i++;
                }
            }
            // Unused blocks are written as empty strings, not 0, so the row keeps all 77 columns.
            for (int k = i; k < outerMax; k++)
            {
                int j = (int)RoomItems.外皮方位 + (k * Enum.GetValues(typeof(OuterLoad)).Length);
                record[j + (int)OuterLoad.外皮方位] = "";
                record[j + (int)OuterLoad.外皮9時冷房顕熱負荷] = "";
                record[j + (int)OuterLoad.外皮12時冷房顕熱負荷] = "";
                record[j + (int)OuterLoad.外皮14時冷房顕熱負荷] = "";
                record[j + (int)OuterLoad.外皮16時冷房顕熱負荷] = "";
                record[j + (int)OuterLoad.外皮9時冷房潜熱負荷] = "";
                record[j + (int)OuterLoad.外皮12時冷房潜熱負荷] = "";
                record[j + (int)OuterLoad.外皮14時冷房潜熱負荷] = "";
                record[j + (int)OuterLoad.外皮16時冷房潜熱負荷] = "";
                record[j + (int)OuterLoad.外皮暖房顕熱負荷] = "";
                record[j + (int)OuterLoad.外皮暖房潜熱負荷] = "";
            }
        }

        /// <summary>
        /// 指定した方位が外皮負荷で設定されていればその負荷集計、なければnullを返す
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private LoadValue getTargetOfOuter(DirectionTypes direction, ComponentTypes type = ComponentTypes.外壁)
        {
            // Only component types 外壁 through 外壁 + 3, four consecutive enum values, can count as
            // exterior, and only for a direction present in outerLoads. The direction's total is
            // created on first use, which is what makes it appear in the row; any other case
            // returns null.
            if (type >= ComponentTypes.外壁 && type <= ComponentTypes.外壁 + 3 && outerLoads.ContainsKey(direction))
            {
                if (outerLoads[direction] == null)
                {
                    outerLoads[direction] = new LoadValue();
                }
                return outerLoads[direction];
            }
            return null;
        }

        /// <summary>
        /// 負荷を集計する先を 内部負荷、外皮負荷(方位別)から特定するメソッド
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private LoadValue getTargetOfAggregation(DirectionTypes direction, ComponentTypes type = ComponentTypes.外壁)
        {
            // Falls back to the internal total, so the result is never null once setLoadInfo has
            // created innerLoad.
            var load = getTargetOfOuter(direction, type);
            if (load != null) return load;

            return innerLoad;
        }

        /// <summary>
        /// 2つのLoadValueを加算
        /// </summary>
        /// <param name="baseLoad"></param>
        /// <param name="addLoad"></param>
        /// <param name="target"></param>
        private void addLoad(LoadValue baseLoad, LoadValue addLoad, TargetLoad target = TargetLoad.All)
        {
            //顕熱・潜熱の夏期のみの加算
            if (target != TargetLoad.Winter)
            {
                // Adds field by field: a null addend leaves the base field unchanged, even a null
                // one, while a null base is read as 0, e.g. null plus 120 gives 120. Summer runs
                // only this block, Winter only the winter block below, All runs both.
                if (addLoad.SummerSH.At09 != null)
                {
                    baseLoad.SummerSH.At09 = baseLoad.SummerSH.At09.GetValueOrDefault() + addLoad.SummerSH.At09.Value;
                }
                if (addLoad.SummerSH.At12 != null)
                {
                    baseLoad.SummerSH.At12 = baseLoad.SummerSH.At12.GetValueOrDefault() + addLoad.SummerSH.At12.Value;
                }
                if (addLoad.SummerSH.At14 != null)
                {
                    baseLoad.SummerSH.At14 = baseLoad.SummerSH.At14.GetValueOrDefault() + addLoad.SummerSH.At14.Value;
                }
                if (addLoad.SummerSH.At16 != null)
                {
                    baseLoad.SummerSH.At16 = baseLoad.SummerSH.At16.GetValueOrDefault() + addLoad.SummerSH.At16.Value;
                }
                if (addLoad.SummerLH.At09 != null)
                {
                    baseLoad.SummerLH.At09 = baseLoad.SummerLH.At09.GetValueOrDefault() + addLoad.SummerLH.At09.Value;
                }
                if (addLoad.SummerLH.At12 != null)
                {
                    baseLoad.SummerLH.At12 = baseLoad.SummerLH.At12.GetValueOrDefault() + addLoad.SummerLH.At12.Value;
                }
                if (addLoad.SummerLH.At14 != null)
                {
                    baseLoad.SummerLH.At14 = baseLoad.SummerLH.At14.GetValueOrDefault() + addLoad.SummerLH.At14.Value;
                }
                if (addLoad.SummerLH.At16 != null)
                {
                    baseLoad.SummerLH.At16 = baseLoad.SummerLH.At16.GetValueOrDefault() + addLoad.SummerLH.At16.Value;
                }
                // Summer totals are added from the addend's own total fields and are not
                // recomputed from sensible plus latent.
                if (addLoad.SummerTH.At09 != null)
                {
                    baseLoad.SummerTH.At09 = baseLoad.SummerTH.At09.GetValueOrDefault() + addLoad.SummerTH.At09.Value;
                }
                if (addLoad.SummerTH.At12 != null)
                {
                    baseLoad.SummerTH.At12 = baseLoad.SummerTH.At12.GetValueOrDefault() + addLoad.SummerTH.At12.Value;
                }
                if (addLoad.SummerTH.At14 != null)
                {
                    baseLoad.SummerTH.At14 = baseLoad.SummerTH.At14.GetValueOrDefault() + addLoad.SummerTH.At14.Value;
                }
                if (addLoad.SummerTH.At16 != null)
                {
                    baseLoad.SummerTH.At16 = baseLoad.SummerTH.At16.GetValueOrDefault() + addLoad.SummerTH.At16.Value;
                }
            }
            //単一時間帯の顕熱・潜熱・顕潜合計の暖房のみの加算
            if (target != TargetLoad.Summer)
            {
                // Winter values hold one figure each rather than one per hour.
                if (addLoad.WinterSH != null)
                {
                    baseLoad.WinterSH = baseLoad.WinterSH.GetValueOrDefault() + addLoad.WinterSH.Value;
                }
                if (addLoad.WinterLH != null)
                {
                    baseLoad.WinterLH = baseLoad.WinterLH.GetValueOrDefault() + addLoad.WinterLH.Value;
                }
                if (addLoad.WinterTH != null)
                {
                    baseLoad.WinterTH = baseLoad.WinterTH.GetValueOrDefault() + addLoad.WinterTH.Value;
                }
            }
        }
    }
}

/*
 * Holds the state for the district data screen. It stores the chosen design district, the
 * selectable district lists for each kind of climate table, and one table object per kind. Each
 * table object turns the full master-plus-user lists into rows for the district on show. A
 * DistrictData built from user data gives each selection list a starting ID from nextID, so new
 * user entries are numbered from 1000 upward, past any ID already used. The glass solar gain, sun
 * angle and apparent sun angle tables rebuild their display rows whenever their whole list is
 * assigned, while the ETD and underground tables create fixed rows when constructed.
 * OutdoorConditionDc converts between time-keyed outdoor records and five property rows in both
 * directions, and notifies bindings when its time-based rows are replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    /// <summary>
    /// 地区データ画面用DataContext
    /// </summary>
    public class DistrictData
    {
        /// <summary>
        /// 値の変更チェックを行うか（読込・履歴復元中は止める）
        /// </summary>
        public static bool DoCheck = true;

        #region プロパティ

        /// <summary>設計地域（文書の組合せ地域）</summary>
        [DataMember]
        public Model.Entity.DesignDistrict DesignDistrict { get; set; } = new Model.Entity.DesignDistrict();

        /// <summary>設計地域の選択肢</summary>
        [DataMember]
        public DesignDistrictBindData DesignDistrictBindData { get; set; } = new DesignDistrictBindData();

        /// <summary>設計用屋外条件の地域の選択肢</summary>
        [DataMember]
        public OutdoorConditionBindData OutdoorConditionBindData { get; set; } = new OutdoorConditionBindData();

        /// <summary>ガラス面日射熱取得の地域の選択肢</summary>
        [DataMember]
        public GlassSurfaceSolarHeatDistrictBindData GlassSurfaceSolarHeatDistrictBindData { get; set; } = new GlassSurfaceSolarHeatDistrictBindData();

        /// <summary>太陽位置の地域の選択肢</summary>
        [DataMember]
        public SunAngleDistrictBindData SunAngleDistrictBindData { get; set; } = new SunAngleDistrictBindData();

        /// <summary>見掛けの太陽位置の地域の選択肢</summary>
        [DataMember]
        public ApparentSunAngleDistrictBindData ApparentSunAngleDistrictBindData { get; set; } = new ApparentSunAngleDistrictBindData();

        /// <summary>相当外気温度差の地域の選択肢</summary>
        [DataMember]
        public EtdDistrictBindData EtdDistrictBindData { get; set; } = new EtdDistrictBindData();

        /// <summary>地中温度の地域の選択肢</summary>
        [DataMember]
        public UndergroundTemperatureBindData UndergroundTemperatureBindData { get; set; } = new UndergroundTemperatureBindData();

        /// <summary>設計用屋外条件の表</summary>
        [DataMember]
        public OutdoorConditionDc OutdoorConditionDc { get; set; } = new OutdoorConditionDc();

        /// <summary>ガラス面標準日射熱取得の表</summary>
        [DataMember]
        public GlassSurfaceSolarHeatIGDc GlassSurfaceSolarHeatIGDc { get; set; } = new GlassSurfaceSolarHeatIGDc();

        /// <summary>太陽位置の表</summary>
        [DataMember]
        public SunAngleDirectionDc SunAngleDirectionDc { get; set; } = new SunAngleDirectionDc();

        /// <summary>見掛けの太陽位置の表</summary>
        [DataMember]
        public ApparentSunAngleDirectionDc ApparentSunAngleDirectionDc { get; set; } = new ApparentSunAngleDirectionDc();

        /// <summary>相当外気温度差の表</summary>
        [DataMember]
        public EtdDirectionDc ETDDc { get; set; } = new EtdDirectionDc();

        /// <summary>地中温度の表</summary>
        [DataMember]
        public UndergroundTempDc UndergroundTempDc { get; set; } = new UndergroundTempDc();

        #endregion

        /// <summary>
        /// Unlike the overload below, this constructor calls InitID on none of the selection lists,
        /// so their starting IDs are left as the bind data types set them.
        /// </summary>
        public DistrictData()
        {
        }

        /// <summary>
        /// ユーザーデータの登録済みIDの次から新しいIDを採番する
        /// </summary>
        /// <param name="userData">ユーザーデータ</param>
        public DistrictData(AlmUserMaster userData)
        {
            // Each category gets its own counter from its own ID list, so a user ID taken in one
            // category does not move the counter of another. When userData or one of its lists is
            // null, the ?. chain passes null and nextID returns 1000.
            DesignDistrictBindData.InitID(nextID(userData?.DesignDistricts?.Select(x => x.ID)));
            OutdoorConditionBindData.InitID(nextID(userData?.OutdoorConditions?.Select(x => x.ID)));
            GlassSurfaceSolarHeatDistrictBindData.InitID(nextID(userData?.GlassSurfaceSolarHeatDistricts?.Select(x => x.ID)));
            SunAngleDistrictBindData.InitID(nextID(userData?.SunAngleDistricts?.Select(x => x.ID)));
            ApparentSunAngleDistrictBindData.InitID(nextID(userData?.ApparentSunAngleDistricts?.Select(x => x.ID)));
            EtdDistrictBindData.InitID(nextID(userData?.EtdDistricts?.Select(x => x.ID)));
            UndergroundTemperatureBindData.InitID(nextID(userData?.UndergroundTemps?.Select(x => x.ID)));
        }

        /// <summary>
        /// ユーザーデータのIDは1000から。登録済みの最大IDの次を返す
        /// </summary>
        private static int nextID(IEnumerable<int> ids)
        {
            const int userIDStart = 1000;
            // A null or empty sequence returns the start value before Max is called, since Max on
            // an empty int sequence throws.
            if (ids == null || !ids.Any()) return userIDStart;
            // Example: IDs {1000, 1004} give 1004 + 1 = 1005. IDs {5, 12} give 13, which Math.Max
            // raises to 1000, so IDs below 1000 never lower the start.
            return Math.Max(userIDStart, ids.Max() + 1);
        }
    }

    /// <summary>
    /// 設計用屋外条件の表（地域の値1行と時刻別の値）
    /// </summary>
    public class OutdoorConditionDc : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the OutdoorConditionByTimeDcItemsSource setter raises this event; replacing or
        /// editing the other lists sends no notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>全地域の屋外条件（マスタ＋ユーザー）</summary>
        [IgnoreDataMember]
        public List<OutdoorCondition> OutdoorConditionList { get; set; } = new List<OutdoorCondition>();

        /// <summary>全地域の時刻別屋外条件（マスタ＋ユーザー）</summary>
        [IgnoreDataMember]
        public List<OutdoorConditionByTime> OutdoorConditionByTimeList { get; set; } = new List<OutdoorConditionByTime>();

        /// <summary>表示中の地域の屋外条件（1行）</summary>
        [DataMember]
        public List<OutdoorConditionGridDc> OutdoorConditionItemsSource { get; set; } = new List<OutdoorConditionGridDc>();

        private List<OutdoorConditionByTimeDc> outdoorConditionByTimeDcItemsSource = new List<OutdoorConditionByTimeDc>();

        /// <summary>表示中の地域の時刻別屋外条件（乾球温度・絶対湿度・相対湿度・比エンタルピー・湿球温度の5行）。地域を選ぶと置き換わるので、時刻別のグリッドへ通知する</summary>
        [DataMember]
        public List<OutdoorConditionByTimeDc> OutdoorConditionByTimeDcItemsSource
        {
            get { return outdoorConditionByTimeDcItemsSource; }
            set
            {
                outdoorConditionByTimeDcItemsSource = value;
                // Fires on every assignment with no equality check, so assigning the same list
                // instance again still makes bound grids re-read it.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OutdoorConditionByTimeDcItemsSource)));
            }
        }

        /// <summary>
        /// 時刻別の値の書き込み先（表示中の地域の屋外条件）
        /// </summary>
        public List<OutdoorConditionGridDc> GetOutdoorConditionItemsSourceItemsSource()
        {
            // Returns the live list rather than a copy, so changes made through the result appear
            // in OutdoorConditionItemsSource.
            return OutdoorConditionItemsSource;
        }

        /// <summary>
        /// 時刻別屋外条件（夏期 時刻番号0～3=9,12,14,16時、冬期 0=最高時,1=夜間）を表示行にする
        /// </summary>
        public List<OutdoorConditionByTimeDc> GetOutdoorConditionByTimeDc(List<OutdoorConditionByTime> items)
        {
            // A null argument becomes an empty list, which yields rows whose six cells are all
            // null instead of throwing.
            items = items ?? new List<OutdoorConditionByTime>();
            var rows = new List<OutdoorConditionByTimeDc>();
            // Builds one display row per RowType value, in declared order. A RowType not handled
            // in value and rowName gets null cells and its enum name as the label.
            foreach (OutdoorConditionByTimeDc.RowType row in Enum.GetValues(typeof(OutdoorConditionByTimeDc.RowType)))
            {
                var dc = new OutdoorConditionByTimeDc() { Row = row, Name = rowName(row) };
                // Find returns the first match, so later records for the same season and time
                // index are ignored, and a missing record leaves the cell null. Example: a 夏期
                // record with TimeIndex 2 and DB 31.5 puts 31.5 in the TimeIndex14 cell of the
                // 乾球温度 row.
                dc.TimeIndex9 = value(items.Find(x => x.Season == SeasonType.夏期 && x.TimeIndex == 0), row);
                dc.TimeIndex12 = value(items.Find(x => x.Season == SeasonType.夏期 && x.TimeIndex == 1), row);
                dc.TimeIndex14 = value(items.Find(x => x.Season == SeasonType.夏期 && x.TimeIndex == 2), row);
                dc.TimeIndex16 = value(items.Find(x => x.Season == SeasonType.夏期 && x.TimeIndex == 3), row);
                dc.SeasonWintear = value(items.Find(x => x.Season == SeasonType.冬期 && x.TimeIndex == 0), row);
                dc.SeasonWintearNight = value(items.Find(x => x.Season == SeasonType.冬期 && x.TimeIndex == 1), row);
                rows.Add(dc);
            }
            return rows;
        }

        /// <summary>
        /// 表示行を時刻別屋外条件へ戻す
        /// </summary>
        /// <param name="rows">表示行</param>
        /// <param name="outdoorConditionID">屋外条件の地域ID</param>
        public List<OutdoorConditionByTime> setOutdoorConditionByTime(List<OutdoorConditionByTimeDc> rows, int outdoorConditionID)
        {
            var result = new List<OutdoorConditionByTime>();
            // These six season/time slots match the six columns filled by
            // GetOutdoorConditionByTimeDc, so converting rows back and forth keeps each value in
            // its slot.
            var times = new[]
            {
                new { Season = SeasonType.夏期, TimeIndex = 0 },
                new { Season = SeasonType.夏期, TimeIndex = 1 },
                new { Season = SeasonType.夏期, TimeIndex = 2 },
                new { Season = SeasonType.夏期, TimeIndex = 3 },
                new { Season = SeasonType.冬期, TimeIndex = 0 },
                new { Season = SeasonType.冬期, TimeIndex = 1 },
            };
            foreach (var time in times)
            {
                // Every slot produces one record tagged with outdoorConditionID, even when rows is
                // null or empty. The result therefore always has six records, with all values null
                // if no rows are given.
                var item = new OutdoorConditionByTime() { ID = outdoorConditionID, Season = time.Season, TimeIndex = time.TimeIndex };
                foreach (var row in rows ?? new List<OutdoorConditionByTimeDc>())
                {
                    // Chooses the column for this slot. A summer index of 3 reads TimeIndex16, and
                    // a winter index of 1 reads SeasonWintearNight. Example: slot 夏期/2 reads
                    // TimeIndex14.
                    decimal? v = time.Season == SeasonType.夏期
                        ? (time.TimeIndex == 0 ? row.TimeIndex9 : time.TimeIndex == 1 ? row.TimeIndex12 : time.TimeIndex == 2 ? row.TimeIndex14 : row.TimeIndex16)
                        : (time.TimeIndex == 0 ? row.SeasonWintear : row.SeasonWintearNight);
                    // Each row writes one property of the slot record. If two rows share a
                    // RowType, the later row overwrites the earlier one, and a row whose type is
                    // not listed here writes nothing.
                    switch (row.Row)
                    {
                        case OutdoorConditionByTimeDc.RowType.乾球温度: item.DB = v; break;
                        case OutdoorConditionByTimeDc.RowType.絶対湿度: item.X = v; break;
                        case OutdoorConditionByTimeDc.RowType.相対温度: item.RH = v; break;
                        case OutdoorConditionByTimeDc.RowType.比エンタルピー: item.H = v; break;
                        case OutdoorConditionByTimeDc.RowType.湿球温度: item.WB = v; break;
                    }
                }
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Maps a row type to one property of a record, so the row builder reads the same property
        /// across all six records. A null record or an unlisted type gives null.
        /// </summary>
        private static decimal? value(OutdoorConditionByTime item, OutdoorConditionByTimeDc.RowType row)
        {
            if (item == null) return null;
            switch (row)
            {
                case OutdoorConditionByTimeDc.RowType.乾球温度: return item.DB;
                case OutdoorConditionByTimeDc.RowType.絶対湿度: return item.X;
                case OutdoorConditionByTimeDc.RowType.相対温度: return item.RH;
                case OutdoorConditionByTimeDc.RowType.比エンタルピー: return item.H;
                case OutdoorConditionByTimeDc.RowType.湿球温度: return item.WB;
                default: return null;
            }
        }

        /// <summary>
        /// Builds the row label with its unit. Any other type falls back to the enum name.
        /// </summary>
        private static string rowName(OutdoorConditionByTimeDc.RowType row)
        {
            switch (row)
            {
                case OutdoorConditionByTimeDc.RowType.乾球温度: return "乾球温度 [℃]";
                case OutdoorConditionByTimeDc.RowType.絶対湿度: return "絶対湿度 [kg/kg(DA)]";
                case OutdoorConditionByTimeDc.RowType.相対温度: return "相対湿度 [%]";
                case OutdoorConditionByTimeDc.RowType.比エンタルピー: return "比エンタルピー [kJ/kg(DA)]";
                case OutdoorConditionByTimeDc.RowType.湿球温度: return "湿球温度 [℃]";
                default: return row.ToString();
            }
        }
    }

    /// <summary>
    /// ガラス面標準日射熱取得の表
    /// </summary>
    public class GlassSurfaceSolarHeatIGDc
    {
        private List<GlassSurfaceSolarHeat> glassSurfaceSolarHeatItemsSource = new List<GlassSurfaceSolarHeat>();

        /// <summary>全地域の値（マスタ＋ユーザー）。設定すると表示行を先頭の地域の並びで作る</summary>
        [IgnoreDataMember]
        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeatItemsSource
        {
            get { return glassSurfaceSolarHeatItemsSource; }
            set
            {
                // A null assignment becomes an empty list, so the getter never returns null after
                // a set.
                glassSurfaceSolarHeatItemsSource = value ?? new List<GlassSurfaceSolarHeat>();
                var first = glassSurfaceSolarHeatItemsSource.FirstOrDefault();
                // The first entry's DistrictID picks the layout: every entry of that district, in
                // list order, becomes a row template. The display rows therefore follow the order
                // of the incoming data, not a fixed order.
                var template = first == null ? new List<GlassSurfaceSolarHeat>() : glassSurfaceSolarHeatItemsSource.FindAll(x => x.DistrictID == first.DistrictID);
                // With no entries, a default layout is built from every SeasonType and each
                // direction from 日影 through NNW by underlying enum value, so the grid still has
                // rows.
                if (template.Count == 0)
                {
                    foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                        for (var d = DirectionTypes.日影; d <= DirectionTypes.NNW; d++)
                            template.Add(new GlassSurfaceSolarHeat() { Season = season, Direction = d });
                }
                // The new rows carry only season, direction and header text taken from the enum
                // names; no values are copied here. Assigning the source list replaces any earlier
                // display rows and their edits.
                GlassSurfaceSolarHeatDcItemsSource = template.Select(x => new GlassSurfaceSolarHeatDc()
                {
                    Season = x.Season,
                    Direction = x.Direction,
                    HeddSeason = x.Season.ToString(),
                    HeddDirection = x.Direction.ToString(),
                }).ToList();
            }
        }

        /// <summary>表示中の地域の値</summary>
        [DataMember]
        public List<GlassSurfaceSolarHeatDc> GlassSurfaceSolarHeatDcItemsSource { get; set; } = new List<GlassSurfaceSolarHeatDc>();
    }

    /// <summary>
    /// 太陽位置（高度・方位角）の表
    /// </summary>
    public class SunAngleDirectionDc
    {
        private List<SunAngle> sunAngleItemsSource = new List<SunAngle>();

        /// <summary>全地域の値（マスタ＋ユーザー）。設定すると表示行を先頭の地域の並びで作る</summary>
        [IgnoreDataMember]
        public List<SunAngle> SunAngleItemsSource
        {
            get { return sunAngleItemsSource; }
            set
            {
                // As in the glass table, null becomes empty and the first district's entries set
                // the row order.
                sunAngleItemsSource = value ?? new List<SunAngle>();
                var first = sunAngleItemsSource.FirstOrDefault();
                var template = first == null ? new List<SunAngle>() : sunAngleItemsSource.FindAll(x => x.DistrictID == first.DistrictID);
                if (template.Count == 0)
                {
                    // The default layout is every SeasonType combined with every SunAngleType, in
                    // declared enum order.
                    foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                        foreach (SunAngleType type in Enum.GetValues(typeof(SunAngleType)))
                            template.Add(new SunAngle() { Season = season, AngleType = type });
                }
                // Only the keys and headers are set on the new rows; values are left at their
                // defaults.
                SunAngleDcItemsSource = template.Select(x => new SunAngleDc()
                {
                    Season = x.Season,
                    AngleType = x.AngleType,
                    HeddSeason = x.Season.ToString(),
                    HeddType = x.AngleType.ToString(),
                }).ToList();
            }
        }

        /// <summary>表示中の地域の値</summary>
        [DataMember]
        public List<SunAngleDc> SunAngleDcItemsSource { get; set; } = new List<SunAngleDc>();
    }

    /// <summary>
    /// 外皮面の見掛けの太陽位置の表
    /// </summary>
    public class ApparentSunAngleDirectionDc
    {
        private List<ApparentSunAngle> apparentSunAngleItemsSource = new List<ApparentSunAngle>();

        /// <summary>全地域の値（マスタ＋ユーザー）。設定すると表示行を先頭の地域の並びで作る</summary>
        [IgnoreDataMember]
        public List<ApparentSunAngle> ApparentSunAngleItemsSource
        {
            get { return apparentSunAngleItemsSource; }
            set
            {
                apparentSunAngleItemsSource = value ?? new List<ApparentSunAngle>();
                var first = apparentSunAngleItemsSource.FirstOrDefault();
                // The first district's entries set the rows, as in the other tables.
                var template = first == null ? new List<ApparentSunAngle>() : apparentSunAngleItemsSource.FindAll(x => x.DistrictID == first.DistrictID);
                if (template.Count == 0)
                {
                    // The default layout covers directions from N through NNW, not from 日影, and
                    // expands each season and direction into one row per ApparentSunAngleType.
                    foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                        for (var d = DirectionTypes.N; d <= DirectionTypes.NNW; d++)
                            foreach (ApparentSunAngleType type in Enum.GetValues(typeof(ApparentSunAngleType)))
                                template.Add(new ApparentSunAngle() { Season = season, Direction = d, AngleType = type });
                }
                // Each row keeps its season, direction and angle type as both keys and header
                // text; values are not copied here.
                ApparentSunAngleDcItemsSource = template.Select(x => new ApparentSunAngleDc()
                {
                    Season = x.Season,
                    Direction = x.Direction,
                    AngleType = x.AngleType,
                    HeddSeason = x.Season.ToString(),
                    HeddDirection = x.Direction.ToString(),
                    HeddType = x.AngleType.ToString(),
                }).ToList();
            }
        }

        /// <summary>表示中の地域の値</summary>
        [DataMember]
        public List<ApparentSunAngleDc> ApparentSunAngleDcItemsSource { get; set; } = new List<ApparentSunAngleDc>();
    }

    /// <summary>
    /// 相当外気温度差（ETD）の表
    /// </summary>
    public class EtdDirectionDc
    {
        /// <summary>全地域の値（マスタ＋ユーザー）</summary>
        [IgnoreDataMember]
        public List<Etd> EtdItemsSource { get; set; } = new List<Etd>();

        /// <summary>
        /// 表示中の地域の値（壁タイプⅠ～Ⅵ × 方位 日影～NNW の行。見出しは列挙子名）。
        /// 地域のETDは位置の順に写されるので、マスタの並び（壁タイプごとに方位順）と同じ行にする
        /// </summary>
        [DataMember]
        public List<EtdDc> EtdDcItemsSource { get; set; } = createRows();

        /// <summary>
        /// Runs as a field initializer, so every instance has its full row set before any district
        /// is chosen.
        /// </summary>
        private static List<EtdDc> createRows()
        {
            var rows = new List<EtdDc>();
            foreach (ETDWallType wallType in Enum.GetValues(typeof(ETDWallType)))
            {
                // The Null wall type is left out, so rows exist only for real wall types.
                if (wallType == ETDWallType.Null) continue;
                // Walks directions by underlying value from 日影 through NNW inclusive. The nesting
                // gives wall-type-major order, which must match the positional copy.
                for (var direction = DirectionTypes.日影; direction <= DirectionTypes.NNW; direction++)
                {
                    // Every row is tagged 夏期, and only headers are filled; the ETD values stay
                    // unset until a district's data is copied in.
                    rows.Add(new EtdDc()
                    {
                        Season = SeasonType.夏期,
                        HeddSeason = SeasonType.夏期.ToString(),
                        HeddType = wallType.ToString(),
                        HeddDirection = direction.ToString(),
                    });
                }
            }
            return rows;
        }
    }

    /// <summary>
    /// 地中温度の表（1行）
    /// </summary>
    public class UndergroundTempDc
    {
        /// <summary>全地域の値（マスタ＋ユーザー）</summary>
        [IgnoreDataMember]
        public List<UndergroundTemperature> UndergroundTemperatureItemsSource { get; set; } = new List<UndergroundTemperature>();

        /// <summary>表示中の地域の値</summary>
        [DataMember]
        public List<UndergroundTemperatureDc> UndergroundTempDcItemsSource { get; set; } = new List<UndergroundTemperatureDc>()
        {
            new UndergroundTemperatureDc() { HeddTemp = "地中温度 [℃]" },
        };
    }
}

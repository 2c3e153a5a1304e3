/*
 * Stores one region's design outdoor air data: summer readings at four times of day (09:00, 12:00,
 * 14:00, 16:00) and winter readings for a daytime point and a night point. The season/time
 * accessor methods at the end pick a single stored field from a season and an integer time index,
 * so callers can loop over indices instead of naming fields. In those accessors, summer indices
 * run 0–3 and winter indices 0–1, and any other index gives null. Any season other than 夏期 takes
 * the winter fields.
 */
using System;
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary> 外気条件。 </summary>
    [DataContract]
    public class OutdoorCondition : CommonEntity.EntityUidBase
    {
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順。
        /// </summary>
        [DataMember]
        public virtual int ViewOrder { get; set; }

        /// <summary>
        /// 地域名称。
        /// </summary>
        [DataMember]
        public virtual string Name { get; set; }

        #region 夏期マスター

        /// <summary> 日の最高乾球温度[℃]。 </summary>
        [DataMember]
        public virtual decimal? SummerDBMaxOfDay { get; set; }

        /// <summary> 09:00乾球温度[℃]。 </summary>
        [DataMember]
        public virtual decimal? SummerDBAt09 { get; set; }

        /// <summary> 12:00乾球温度[℃]。 </summary>
        [DataMember]
        public virtual decimal? SummerDBAt12 { get; set; }

        /// <summary> 14:00乾球温度[℃]。 </summary>
        [DataMember]
        public virtual decimal? SummerDBAt14 { get; set; }

        /// <summary> 16:00乾球温度[℃]。 </summary>
        [DataMember]
        public virtual decimal? SummerDBAt16 { get; set; }

        /// <summary> 日の最高湿球温度[℃]。 </summary>
        [DataMember]
        public decimal? SummerWBMaxOfDay { get; set; }

        /// <summary> 09:00湿球温度[℃]。 </summary>
        [DataMember]
        public decimal? SummerWBAt09 { get; set; }

        /// <summary> 12:00湿球温度[℃]。 </summary>
        [DataMember]
        public decimal? SummerWBAt12 { get; set; }

        /// <summary> 14:00湿球温度[℃]。 </summary>
        [DataMember]
        public decimal? SummerWBAt14 { get; set; }

        /// <summary> 16:00湿球温度[℃]。 </summary>
        [DataMember]
        public decimal? SummerWBAt16 { get; set; }

        /// <summary> 09:00絶対湿度[kg/kg']。 </summary>
        [DataMember]
        public virtual decimal? SummerXAt09 { get; set; }

        /// <summary> 12:00絶対湿度[kg/kg']。 </summary>
        [DataMember]
        public virtual decimal? SummerXAt12 { get; set; }

        /// <summary> 14:00絶対湿度[kg/kg']。 </summary>
        [DataMember]
        public virtual decimal? SummerXAt14 { get; set; }

        /// <summary> 16:00絶対湿度[kg/kg']。 </summary>
        [DataMember]
        public virtual decimal? SummerXAt16 { get; set; }

        /// <summary> 09:00相対湿度[％]。 </summary>
        [DataMember]
        public virtual decimal? SummerRHAt09 { get; set; }

        /// <summary> 12:00相対湿度[％]。 </summary>
        [DataMember]
        public virtual decimal? SummerRHAt12 { get; set; }

        /// <summary> 14:00相対湿度[％]。 </summary>
        [DataMember]
        public virtual decimal? SummerRHAt14 { get; set; }

        /// <summary> 16:00相対湿度[％]。 </summary>
        [DataMember]
        public virtual decimal? SummerRHAt16 { get; set; }

        /// <summary> 09:00水蒸気圧[kPa]。 </summary>
        [DataMember]
        public virtual decimal? SummerHAt09 { get; set; }

        /// <summary> 12:00水蒸気圧[kPa]。 </summary>
        [DataMember]
        public virtual decimal? SummerHAt12 { get; set; }

        /// <summary> 14:00水蒸気圧[kPa]。 </summary>
        [DataMember]
        public virtual decimal? SummerHAt14 { get; set; }

        /// <summary> 16:00水蒸気圧[kPa]。 </summary>
        [DataMember]
        public virtual decimal? SummerHAt16 { get; set; }

        /// <summary>
        /// This summer value has no winter counterpart and none of the season/time accessors below
        /// return it, so callers read the property directly.
        /// </summary>
        [DataMember]
        public decimal? SummerTs { get; set; }

        /// <summary> 最多風向。 </summary>
        [DataMember]
        public virtual string SummerMostWindDirection { get; set; }

        #endregion

        #region 冬期マスター

        /// <summary> 日の最高乾球温度[℃]。 </summary>
        [DataMember]
        public virtual decimal? WinterDBMaxOfDay { get; set; }

        /// <summary> 09:00湿球温度[℃]。 </summary>
        [DataMember]
        public decimal? WinterWB { get; set; }

        /// <summary> 09:00絶対湿度[kg/kg']。 </summary>
        [DataMember]
        public virtual decimal? WinterX { get; set; }

        /// <summary> 09:00相対湿度[％]。 </summary>
        [DataMember]
        public virtual decimal? WinterRH { get; set; }

        /// <summary> 09:00水蒸気圧[kPa]。 </summary>
        [DataMember]
        public virtual decimal? WinterH { get; set; }

        /// <summary> 夜間最低乾球温度[℃]。 </summary>
        [DataMember]
        public virtual decimal? WinterDBNight { get; set; }

        /// <summary> 夜間最低湿球温度[℃]。 </summary>
        [DataMember]
        public decimal? WinterWBNight { get; set; }

        /// <summary> 夜間絶対湿度[kg/kg']。 </summary>
        [DataMember]
        public virtual decimal? WinterXNight { get; set; }

        /// <summary> 夜間相対湿度[％]。 </summary>
        [DataMember]
        public virtual decimal? WinterRHNight { get; set; }

        /// <summary> 夜間水蒸気圧[kPa]。 </summary>
        [DataMember]
        public virtual decimal? WinterHNight { get; set; }

        /// <summary> 最多風向。 </summary>
        [DataMember]
        public virtual string WinterMostWindDirection { get; set; }

        #endregion

        [DataMember]
        public virtual string Note { get; set; }

        /// <summary>
        /// Converts the stored wind-direction text into a DirectionTypes value using Enum.Parse,
        /// which is case-sensitive. The text must name a DirectionTypes member exactly or be a
        /// numeric string. Null text throws ArgumentNullException, and text that matches no member
        /// throws ArgumentException. Any season other than 夏期 reads WinterMostWindDirection.
        /// </summary>
        public DirectionTypes MostWindDirection(SeasonType season) =>
            season == SeasonType.夏期
                ? (DirectionTypes)Enum.Parse(typeof(DirectionTypes), SummerMostWindDirection)
                : (DirectionTypes)Enum.Parse(typeof(DirectionTypes), WinterMostWindDirection);

        /// <summary>
        /// Returns the daily maximum dry-bulb temperature for the chosen season. Any season other
        /// than 夏期 returns WinterDBMaxOfDay.
        /// </summary>
        public decimal? DBMaxOfDay(SeasonType season) =>
            season == SeasonType.夏期
                ? SummerDBMaxOfDay
                : WinterDBMaxOfDay;

        /// <summary>
        /// Maps the time index to a dry-bulb field. Summer uses 0→09:00, 1→12:00, 2→14:00 and
        /// 3→16:00. Winter has no separate 09:00 dry-bulb field, so index 0 returns
        /// WinterDBMaxOfDay and index 1 returns WinterDBNight. For example, DB(夏期, 2) yields
        /// SummerDBAt14, while the same index 2 in winter yields null. A negative index also yields
        /// null.
        /// </summary>
        public decimal? DB(SeasonType season, int timeIndex) =>
            season == SeasonType.夏期
                ? timeIndex == 0
                    ? SummerDBAt09
                    : timeIndex == 1
                        ? SummerDBAt12
                        : timeIndex == 2
                            ? SummerDBAt14
                            : timeIndex == 3
                                ? SummerDBAt16
                                : (decimal?)null
                : timeIndex == 0
                    ? WinterDBMaxOfDay
                    : timeIndex == 1
                        ? WinterDBNight
                        : (decimal?)null;

        /// <summary>
        /// Uses the same index mapping as DB. Summer indices 0–3 pick the 09:00, 12:00, 14:00 and
        /// 16:00 relative humidity. Winter index 0 picks WinterRH (09:00) and index 1 picks
        /// WinterRHNight. Any other index returns null rather than throwing, so callers must treat
        /// null both as a missing value and as an unsupported index.
        /// </summary>
        public decimal? RH(SeasonType season, int timeIndex) =>
            season == SeasonType.夏期
                ? timeIndex == 0
                    ? SummerRHAt09
                    : timeIndex == 1
                        ? SummerRHAt12
                        : timeIndex == 2
                            ? SummerRHAt14
                            : timeIndex == 3
                                ? SummerRHAt16
                                : (decimal?)null
                : timeIndex == 0
                    ? WinterRH
                    : timeIndex == 1
                        ? WinterRHNight
                        : (decimal?)null;

        /// <summary>
        /// Returns the water vapour pressure in kPa using the DB/RH index scheme. Summer has four
        /// time slots and winter has two, where 0 is WinterH (09:00) and 1 is WinterHNight. An
        /// index of 2 in winter returns null even though the same index is valid in summer.
        /// </summary>
        public decimal? H(SeasonType season, int timeIndex) =>
            season == SeasonType.夏期
                ? timeIndex == 0
                    ? SummerHAt09
                    : timeIndex == 1
                        ? SummerHAt12
                        : timeIndex == 2
                            ? SummerHAt14
                            : timeIndex == 3
                                ? SummerHAt16
                                : (decimal?)null
                : timeIndex == 0
                    ? WinterH
                    : timeIndex == 1
                        ? WinterHNight
                        : (decimal?)null;

        /// <summary>
        /// Returns the absolute humidity in kg/kg'. Summer indices 0–3 pick the 09:00–16:00 fields,
        /// and winter index 0 gives WinterX while index 1 gives WinterXNight. Out-of-range indices
        /// return null, so the number of usable indices depends on the season: four in summer, two
        /// in winter.
        /// </summary>
        public decimal? X(SeasonType season, int timeIndex) =>
            season == SeasonType.夏期
                ? timeIndex == 0
                    ? SummerXAt09
                    : timeIndex == 1
                        ? SummerXAt12
                        : timeIndex == 2
                            ? SummerXAt14
                            : timeIndex == 3
                                ? SummerXAt16
                                : (decimal?)null
                : timeIndex == 0
                    ? WinterX
                    : timeIndex == 1
                        ? WinterXNight
                        : (decimal?)null;

        /// <summary>
        /// Returns the wet-bulb temperature with the same season and index rules as the other
        /// accessors. Summer uses SummerWBAt09 through SummerWBAt16 for indices 0–3. Winter index 0
        /// returns WinterWB (09:00) and index 1 returns WinterWBNight. For example, WB(夏期, 3) gives
        /// SummerWBAt16, and WB with a winter season and index 1 gives WinterWBNight.
        /// </summary>
        public decimal? WB(SeasonType season, int timeIndex) =>
            season == SeasonType.夏期
                ? timeIndex == 0
                    ? SummerWBAt09
                    : timeIndex == 1
                        ? SummerWBAt12
                        : timeIndex == 2
                            ? SummerWBAt14
                            : timeIndex == 3
                                ? SummerWBAt16
                                : (decimal?)null
                : timeIndex == 0
                    ? WinterWB
                    : timeIndex == 1
                        ? WinterWBNight
                        : (decimal?)null;
    }
}

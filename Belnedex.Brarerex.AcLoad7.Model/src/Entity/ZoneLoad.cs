/*
 * Holds the computed loads of one zone. ZoneLoad pairs a zone total with a list of totals by
 * LoadTotalType category. Each total is a ZoneLoadTotalValue that holds indoor, outdoor-air and
 * total LoadValue objects plus room count, floor area, volume, people and outdoor-air volume. The
 * per-square-metre values divide by FloorArea. The parameterless constructors of ZoneLoad and
 * ZoneLoadValueByCategory leave their members null, so only the id or category constructors give
 * ready-to-fill objects.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class ZoneLoad : EntityBase
    {
        public ZoneLoad()
        {
        }

        /// <summary>
        /// Creates an empty total and an empty category list, so callers can add to both without
        /// null checks.
        /// </summary>
        public ZoneLoad(int id)
        {
            ID = id;
            LoadTotal = new ZoneLoadTotalValue();
            LoadCategory = new List<ZoneLoadValueByCategory>();
        }

        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public ZoneLoadTotalValue LoadTotal { get; set; }
        [DataMember]
        public List<ZoneLoadValueByCategory> LoadCategory { get; set; }
    }

    [DataContract]
    public class ZoneLoadTotalValue : EntityBase
    {
        /// <summary>
        /// Unlike the parent classes, this constructor always creates its three LoadValue objects.
        /// </summary>
        public ZoneLoadTotalValue()
        {
            IndoorLoad = new LoadValue();
            OutdoorAirLoad = new LoadValue();
            Total = new LoadValue();
        }

        /// <summary>
        /// 屋内負荷
        /// </summary>
        [DataMember]
        public LoadValue IndoorLoad { get; set; }
        /// <summary>
        /// 屋内負荷(m2単位面積あたり)
        /// </summary>
        public decimal? IndoorUnit(HeatType heat, CalcTimeType calcTime)
        {
            // Assumes IndoorLoad is set; the result is rounded by GetUnitValue.
            return GetUnitValue(IndoorLoad.Value(heat, calcTime));
        }
        /// <summary>
        /// 外気負荷
        /// </summary>
        [DataMember]
        public LoadValue OutdoorAirLoad { get; set; }
        /// <summary>
        /// 合計負荷
        /// </summary>
        [DataMember]
        public LoadValue Total { get; set; }
        /// <summary>
        /// 合計負荷(m2単位面積あたり)
        /// </summary>
        public decimal? TotalUnit(HeatType heat, CalcTimeType calcTime)
        {
            return GetUnitValue(Total.Value(heat, calcTime));
        }

        [DataMember]
        public int? RoomCount { get; set; }
        [DataMember]
        public decimal? FloorArea { get; set; }
        [DataMember]
        public decimal? Volume { get; set; }
        [DataMember]
        public decimal? PeopleCount { get; set; }
        [DataMember]
        public decimal? OutdoorAirVolume { get; set; }

        /// <summary>
        /// 単位面積あたりの値を取得する
        /// </summary>
        /// <param name="loadValue"></param>
        /// <returns></returns>
        private decimal? GetUnitValue(decimal? loadValue)
        {
            // Returns null when the load or FloorArea is null, and 0 when FloorArea is 0, so it
            // never divides by zero.
            if (loadValue != null)
            {
                if (FloorArea != null)
                {
                    if (FloorArea == 0)
                    {
                        return new decimal?(decimal.Zero);
                    }
                    // Rounds to a whole number, with halves rounded away from zero. Example: 12350
                    // over an area of 100 gives 123.5, which rounds to 124; -123.5 rounds to -124.
                    return new decimal?(System.Math.Round(loadValue.Value / this.FloorArea.Value, System.MidpointRounding.AwayFromZero));
                }
            }
            return null;
        }
    }

    [DataContract]
    public class ZoneLoadValueByCategory : EntityBase
    {
        public ZoneLoadValueByCategory()
        {
        }

        /// <summary>
        /// Creates the category's ZoneLoadTotalValue, so its LoadValue objects exist at once.
        /// </summary>
        public ZoneLoadValueByCategory(LoadTotalType loadTotalCategory)
        {
            LoadTotalCategory = loadTotalCategory;

            LoadValue = new ZoneLoadTotalValue();
        }

        [DataMember]
        public LoadTotalType LoadTotalCategory { get; set; }

        [DataMember]
        public ZoneLoadTotalValue LoadValue { get; set; }
    }
}

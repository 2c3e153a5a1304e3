/*
 * Holds the result side of the room load calculation. RoomLoad ties a room ID to one total
 * breakdown and a list of per-category breakdowns, each a RoomLoadTotalValue. RoomLoadTotalValue
 * groups the load components into item lists and LoadValue totals, and keeps the floor area used
 * to turn a total into a per-area figure. The constructors that take a floor area create every
 * list and total up front so a calculator can fill them in place, while the parameterless ones
 * leave them null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CommonEntity = Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    #region 室単位
    /// <summary>
    /// 室負荷集計
    /// </summary>
    [DataContract]
    public class RoomLoad : CommonEntity.EntityBase
    {
        /// <summary>
        /// 室ID
        /// </summary>
        [DataMember]
        public int RoomID { get; set; }

        /// <summary>
        /// 室合計負荷値
        /// </summary>
        [DataMember]
        public RoomLoadTotalValue LoadTotal { get; set; }

        /// <summary>
        /// 種別集計負荷値
        /// </summary>
        [DataMember]
        public List<RoomLoadByCategory> LoadCategory { get; set; }

        /// <summary>
        /// Leaves LoadTotal and LoadCategory null; the floor-area constructor is the one that
        /// prepares an instance for calculation.
        /// </summary>
        public RoomLoad()
        {

        }
        /// <summary>
        /// Passes floorArea only to the total breakdown; each entry added to LoadCategory takes its
        /// area from its own constructor argument, so per-area values match only if the same area
        /// is given there too.
        /// </summary>
        public RoomLoad(int roomID, decimal? floorArea)
        {
            this.RoomID = roomID;
            this.LoadTotal = new RoomLoadTotalValue(floorArea);
            this.LoadCategory = new List<RoomLoadByCategory>();
        }
    }

    /// <summary>
    /// 種別集計負荷値
    /// </summary>
    [DataContract]
    public class RoomLoadByCategory : CommonEntity.EntityBase
    {
        /// <summary>
        /// 集計種別
        /// </summary>
        [DataMember]
        public LoadTotalType LoadTotalCategory { get; set; }

        /// <summary>
        /// 室集計負荷値
        /// </summary>
        [DataMember]
        public RoomLoadTotalValue LoadValue { get; set; }

        public RoomLoadByCategory()
        {

        }
        /// <summary>
        /// Builds a fully initialised breakdown for one LoadTotalType, carrying its own floor area.
        /// </summary>
        public RoomLoadByCategory(LoadTotalType loadTotalCategory, decimal? floorArea)
        {
            this.LoadTotalCategory = loadTotalCategory;
            this.LoadValue = new RoomLoadTotalValue(floorArea);
        }
    }

    #endregion

    #region 負荷種別集計値
    /// <summary>
    /// 室集計負荷値
    /// </summary>
    [DataContract]
    public class RoomLoadTotalValue : CommonEntity.EntityBase
    {
        /// <summary>
        /// StructureLoad and GlassSurfaceLoad hold per-item results, with matching LoadValue totals
        /// beside them; nothing in this class sums the lists into the totals.
        /// </summary>
        [DataMember]
        public List<StructureLoad> StructureLoad { get; set; }

        [DataMember]
        public LoadValue StructureLoadTotal { get; set; }

        [DataMember]
        public List<GlassSurfaceLoad> GlassSurfaceLoad { get; set; }

        [DataMember]
        public LoadValue GlassSurfaceLoadTotal { get; set; }

        /// <summary>
        /// 照明
        /// </summary>
        [DataMember]
        public LoadValue LightingLoad { get; set; }

        /// <summary>
        /// 人体
        /// </summary>
        [DataMember]
        public LoadValue HumanLoad { get; set; }

        /// <summary>
        /// その他
        /// </summary>
        [DataMember]
        public OtherLoad OtherLoad { get; set; }

        /// <summary>
        /// 室内負荷小計
        /// </summary>
        [DataMember]
        public LoadValue InnerLoadTotal { get; set; }


        /// <summary>
        /// 外気導入負荷
        /// </summary>
        [DataMember]
        public List<DraftLoadSash> DraftLoadSash { get; set; }

        /// <summary>
        /// 外気導入負荷
        /// </summary>
        [DataMember]
        public List<DraftLoadRoomStructure> DraftLoadRoomStructure { get; set; }

        /// <summary>
        /// 外気導入負荷（ドア）
        /// </summary>
        [DataMember]
        public List<DraftLoadDoor> DraftLoadDoor { get; set; }

        /// <summary>
        /// 室内隙間風負荷
        /// </summary>
        [DataMember]
        public LoadValue IndoorLoadSubtotal { get; set; }


        /// <summary>
        /// 暖冷房負荷補正係数（結果）
        /// </summary>
        [DataMember]
        public LoadValue Coefficient { get; set; }


        /// <summary>
        /// 室内負荷合計
        /// </summary>
        [DataMember]
        public LoadValue IndoorLoadTotal { get; set; }
        /// <summary>
        /// Per-area figure of IndoorLoadTotal for one heat type and calculation time;
        /// IndoorLoadTotal must be non-null, which the floor-area constructor ensures.
        /// </summary>
        public decimal? IndoorUnit(HeatType heat, CalcTimeType calcTime)
        {
            return this.UnitValue(this.IndoorLoadTotal.Value(heat, calcTime));
    
        }

        /// <summary>
        /// 外気負荷
        /// </summary>
        [DataMember]
        public LoadValue OutdoorAirLoad { get; set; }

        /// <summary>
        /// 室負荷合計
        /// </summary>
        [DataMember]
        public LoadValue LoadTotal { get; set; }
        /// <summary>
        /// Per-area figure of LoadTotal, with the same non-null requirement as IndoorUnit.
        /// </summary>
        public decimal? TotalUnit(HeatType heat, CalcTimeType calcTime)
        {
            return this.UnitValue(this.LoadTotal.Value(heat, calcTime));
        }
        /// <summary>
        /// 室面積（㎡）
        /// </summary>
        [DataMember]
        public decimal? FloorArea { get; set; }
        /// <summary>
        /// Divides a load by FloorArea and rounds to a whole number, halves away from zero: 2500
        /// over 40 is 62.5 and returns 63. A load with a zero area returns 0 instead of dividing,
        /// and a null load or a null area returns null.
        /// </summary>
        private decimal? UnitValue(decimal? loadValue)
        {
            if (loadValue != null
                && this.FloorArea != null
                && this.FloorArea != 0)
            {
                return Math.Round(
                    loadValue.Value / this.FloorArea.Value, MidpointRounding.AwayFromZero);
            }

            if (loadValue != null && this.FloorArea != null && this.FloorArea == decimal.Zero)
            {
                return decimal.Zero;
            }
            return null;
        }
        /// <summary>
        /// Parameterless constructor that leaves all lists and totals null.
        /// </summary>
        public RoomLoadTotalValue()
        {

        }
        /// <summary>
        /// Creates every list and LoadValue empty so each component can be written without null
        /// checks; only FloorArea comes from the caller.
        /// </summary>
        public RoomLoadTotalValue(decimal? floorArea)
        {
            this.StructureLoad = new List<StructureLoad>();
            this.StructureLoadTotal = new LoadValue();
            this.GlassSurfaceLoad = new List<GlassSurfaceLoad>();
            this.GlassSurfaceLoadTotal = new LoadValue();
            this.LightingLoad = new LoadValue();
            this.HumanLoad = new LoadValue();
            this.OtherLoad = new OtherLoad();
            this.InnerLoadTotal =new LoadValue();
            this.DraftLoadSash = new List<DraftLoadSash>();
            this.DraftLoadRoomStructure = new List<DraftLoadRoomStructure>();
            this.DraftLoadDoor = new List<DraftLoadDoor>();
            this.IndoorLoadSubtotal = new LoadValue();
            this.Coefficient = new LoadValue();
            this.IndoorLoadTotal = new LoadValue();
            this.OutdoorAirLoad = new LoadValue();
            this.LoadTotal = new LoadValue();
            this.FloorArea = floorArea;
        }
    }
    #endregion
}

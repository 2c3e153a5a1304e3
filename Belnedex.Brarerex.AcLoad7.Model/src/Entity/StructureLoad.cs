/*
 * Carries the heat-transfer inputs of one room structure: ids tying it to a room structure and a
 * structure, per-season KA values, temperature differences, two coefficients and the resulting
 * LoadValue. KA selects a value by season and Dt by calculation time, and each returns null for
 * any case it does not list. The four-argument constructor fills the ids and creates the SummerDt
 * and LoadValue holders; the parameterless one leaves them null.
 */
using System.Runtime.Serialization;
using ComponentTypes = Belnedex.CommonEntity.Building.ComponentTypes;
using DirectionTypes = Belnedex.CommonEntity.Building.DirectionTypes;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class StructureLoad : Belnedex.CommonEntity.EntityBase
    {
        [DataMember]
        public int RoomStructureID { get; set; }

        [DataMember]
        public int StructureID { get; set; }

        [DataMember]
        public ComponentTypes StructureTypeID { get; set; }

        [DataMember]
        public DirectionTypes Direction { get; set; }
 
        [DataMember]
        public decimal? SummerKA { get; set; }
 
        [DataMember]
        public decimal? WinterKA { get; set; }

        #region メソッド
        public decimal? KA(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.SummerKA;
                case SeasonType.冬期:
                    return this.WinterKA;
                default:
                    return null;
            }
        }
        #endregion

        [DataMember]
        public KeepDecimalValueByTime SummerDt { get; set; }

        [DataMember]
        public decimal? WinterDt { get; set; }

        #region メソッド
        /// <summary>
        /// The four summer times read the matching slot of SummerDt, so those cases need SummerDt
        /// to be non-null, as the four-argument constructor ensures. 冬期 has a single WinterDt with
        /// no time split.
        /// </summary>
        public decimal? Dt(CalcTimeType calcTime)
        {
            switch (calcTime)
            {
                case CalcTimeType.夏期_9:
                    return this.SummerDt.At09;
                case CalcTimeType.夏期_12:
                    return this.SummerDt.At12;
                case CalcTimeType.夏期_14:
                    return this.SummerDt.At14;
                case CalcTimeType.夏期_16:
                    return this.SummerDt.At16;
                case CalcTimeType.冬期:
                    return this.WinterDt;
                default:
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// 夏期 Ａ９時における間欠空調の温度差換算用換算係数
        /// </summary>
        [DataMember]
        public decimal? SummerAt09Intermittent { get; set; }

        /// <summary>
        /// 冬期 外気面保温の寄与率
        /// </summary>
        [DataMember]
        public decimal? WinterDirectionCoef { get ; set; }

        /// <summary>
        /// 伝熱負荷値
        /// </summary>
        [DataMember]
        public LoadValue LoadValue { get; set; }

        /// <summary>
        /// Leaves every property at its default, including null SummerDt and LoadValue.
        /// </summary>
        public StructureLoad()
        {
        }

        /// <summary>
        /// Creates empty SummerDt and LoadValue holders, so their values can be filled in without
        /// further setup.
        /// </summary>
        public StructureLoad(int roomStructureID, int structureID, ComponentTypes structureTypeID, DirectionTypes direction)
        {
            this.RoomStructureID = roomStructureID;
            this.StructureID = structureID;
            this.StructureTypeID = structureTypeID;
            this.Direction = direction;
            this.SummerDt = new KeepDecimalValueByTime();
            this.LoadValue = new LoadValue();
        }
    }
}

/*
 * Holds one room structure's glass surface values for one structure and direction: solar heat,
 * blind state, SG, SC, qG2n and a LoadValue. Each time-dependent value is kept for the four summer
 * times in a KeepDecimalValueByTime or KeepBoolValueByTime. Each lookup method turns a
 * CalcTimeType into the At09, At12, At14 or At16 member and returns null, or false for the blind
 * flag, for any other time such as 冬期. The three-argument constructor allocates every holder. The
 * parameterless one leaves them null, so a lookup on such an instance throws
 * NullReferenceException until the holder properties are assigned.
 */
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 窓面の日射負荷データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class GlassSurfaceLoad : EntityBase
    {
        /// <summary>
        /// 室構成IDの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public int RoomStructureID { get; set; }

        /// <summary>
        /// 構造体IDの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public int StructureID { get; set; }

        /// <summary>
        /// 方位の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public DirectionTypes Direction { get; set; }

        /// <summary>
        /// 夏期の窓面日射熱取得率を取得します。
        /// </summary>
        [DataMember()]
        public KeepDecimalValueByTime SummerGlassSurfaceSolarHeat { get; set; }
        /// <summary>
        /// Reads the summer solar heat for one time. The four cases map 夏期_9, 夏期_12, 夏期_14 and
        /// 夏期_16 to At09, At12, At14 and At16, so 夏期_14 returns SummerGlassSurfaceSolarHeat.At14.
        /// </summary>
        public decimal? GlassSurfaceSolarHeat(CalcTimeType calcTime)
        {
            switch (calcTime)
            {
                case CalcTimeType.夏期_9:
                    return this.SummerGlassSurfaceSolarHeat.At09;
                case CalcTimeType.夏期_12:
                    return this.SummerGlassSurfaceSolarHeat.At12;
                case CalcTimeType.夏期_14:
                    return this.SummerGlassSurfaceSolarHeat.At14;
                case CalcTimeType.夏期_16:
                    return this.SummerGlassSurfaceSolarHeat.At16;
                // Any time without a summer slot, including 冬期, yields null rather than an
                // exception, so callers must handle a missing value.
                default:
                    return null;
            }
        }

        /// <summary>
        /// ブラインドを閉じているかを取得します。
        /// </summary>
        [DataMember()]
        public KeepBoolValueByTime SummerIsBlindClose { get; set; }
        /// <summary>
        /// Same mapping as GlassSurfaceSolarHeat but over bool flags. A time outside the four
        /// summer slots returns false, which cannot be told apart from an open blind.
        /// </summary>
        public bool IsBlindClose(CalcTimeType calcTime)
        {
            switch (calcTime)
            {
                case CalcTimeType.夏期_9:
                    return this.SummerIsBlindClose.IsAt09;
                case CalcTimeType.夏期_12:
                    return this.SummerIsBlindClose.IsAt12;
                case CalcTimeType.夏期_14:
                    return this.SummerIsBlindClose.IsAt14;
                case CalcTimeType.夏期_16:
                    return this.SummerIsBlindClose.IsAt16;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 夏期の日照取得率を取得します。
        /// </summary>
        [DataMember()]
        public KeepDecimalValueByTime SummerSG { get; set; }
        /// <summary>
        /// Same four-slot mapping over SummerSG. It returns null both for non-summer times and when
        /// the slot itself is unset.
        /// </summary>
        public decimal? SG(CalcTimeType calcTime)
        {
            switch (calcTime)
            {
                case CalcTimeType.夏期_9:
                    return this.SummerSG.At09;
                case CalcTimeType.夏期_12:
                    return this.SummerSG.At12;
                case CalcTimeType.夏期_14:
                    return this.SummerSG.At14;
                case CalcTimeType.夏期_16:
                    return this.SummerSG.At16;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 夏期の窓面日射取得率を取得します。
        /// </summary>
        [DataMember()]
        public KeepDecimalValueByTime SummerSC { get; set; }
        /// <summary>
        /// Same four-slot mapping over SummerSC, with null for non-summer times.
        /// </summary>
        public decimal? SC(CalcTimeType calcTime)
        {
            switch (calcTime)
            {
                case CalcTimeType.夏期_9:
                    return this.SummerSC.At09;
                case CalcTimeType.夏期_12:
                    return this.SummerSC.At12;
                case CalcTimeType.夏期_14:
                    return this.SummerSC.At14;
                case CalcTimeType.夏期_16:
                    return this.SummerSC.At16;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 夏期のqG2nを取得します。
        /// </summary>
        [DataMember()]
        public KeepDecimalValueByTime SummerQG2n { get; set; }
        /// <summary>
        /// Same four-slot mapping over SummerQG2n, with null for non-summer times.
        /// </summary>
        public decimal? QG2n(CalcTimeType calcTime)
        {
            switch (calcTime)
            {
                case CalcTimeType.夏期_9:
                    return this.SummerQG2n.At09;
                case CalcTimeType.夏期_12:
                    return this.SummerQG2n.At12;
                case CalcTimeType.夏期_14:
                    return this.SummerQG2n.At14;
                case CalcTimeType.夏期_16:
                    return this.SummerQG2n.At16;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 負荷値の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public LoadValue LoadValue { get; set; }

        /// <summary>
        /// 窓面の日射負荷データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public GlassSurfaceLoad()
        {
        }

        /// <summary>
        /// 窓面の日射負荷データクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="roomStructureID">室構成ID</param>
        /// <param name="direction">方位</param>
        public GlassSurfaceLoad(int roomStructureID, int structureID, DirectionTypes direction)
        {
            this.RoomStructureID = roomStructureID;
            this.StructureID = structureID;
            this.Direction = direction;
            // Allocating every holder here lets the lookup methods dereference them without null
            // checks. All decimal slots start null and all blind flags start false.
            this.SummerGlassSurfaceSolarHeat = new KeepDecimalValueByTime();
            this.SummerIsBlindClose = new KeepBoolValueByTime();
            this.SummerSG = new KeepDecimalValueByTime();
            this.SummerSC = new KeepDecimalValueByTime();
            this.SummerQG2n = new KeepDecimalValueByTime();
            // The LoadValue constructor in turn allocates its own summer holders, so the loads can
            // be filled without further setup.
            this.LoadValue = new LoadValue();
        }
    }
}

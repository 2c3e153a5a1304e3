/*
 * Describes one structure type as a serializable entity derived from WallEntity: its component
 * kind, glass and blind data, and per-season surface coefficients, Σ5γ totals and K values. The
 * accessor methods pick the summer or winter copy of a value by SeasonType and return null for any
 * other season. AlphaOGamma and AlphaIGamma build on AlphaO and AlphaI, turning the chosen outer
 * or inner coefficient into its reciprocal rounded to three decimals. BlindSC chooses the open or
 * closed blind value from a flag.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using ComponentTypes = Belnedex.CommonEntity.Building.ComponentTypes;
using Decimal = System.Decimal;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class StructureInfo : WallEntity
    {
        [DataMember]
        public virtual int ID { get; set; }

        [DataMember]
        public int ViewOrder { get; set; }

        [DataMember]
        public virtual ComponentTypes StructureKind { get; set; }

        [DataMember]
        public virtual string GlassID { get; set; }

        [DataMember]
        public virtual string GlassName { get; set; }

        [DataMember]
        public virtual BlindType BlindType { get; set; }

        [DataMember]
        public decimal? NetGlassRate { get; set; }

        [DataMember]
        public virtual int DefaultWindowRoofID { get; set; }

        [DataMember]
        public virtual int DefaultLouverID { get; set; } 

        [DataMember]
        public virtual ETDWallType ETDWallType { get; set; }

        [DataMember]
        public virtual decimal? BlindSCAsOpen { get; set; }

        [DataMember]
        public virtual decimal? BlindSCAsClose { get; set; }

        [DataMember]
        public virtual BlindExistType SummerGlassKType { get; set; }

        [DataMember]
        public virtual BlindExistType WinterGlassKType { get; set; }

        [DataMember]
        public decimal? SummerAlphaO { get; set; }

        [DataMember]
        public decimal? WinterAlphaO { get; set; }

        [DataMember]
        public decimal? SummerAlphaI { get; set; }

        [DataMember]
        public decimal? WinterAlphaI { get; set; }

        /// <summary>SummerGammaTotal=Σ5γ</summary>
        [DataMember]
        public decimal? SummerGammaTotal { get; set; }

        /// <summary>WinterGammaTotal=Σ5γ</summary>
        [DataMember]
        public decimal? WinterGammaTotal { get; set; }

        [DataMember]
        public virtual decimal? SummerK { get; set; }

        [DataMember]
        public virtual decimal? WinterK { get;  set; }

        [DataMember]
        public virtual bool DirectInputK { get; set; }

        /// <summary>画像出力の縦配置（向き）</summary>
        [DataMember]
        public virtual OrientationType PictureOrientation { get; set; }

         [DataMember]
        public virtual string Note { get; set; }

        #region メソッド
        /// <summary>
        /// true selects BlindSCAsClose and false BlindSCAsOpen; either stored value may be null.
        /// </summary>
        public decimal? BlindSC(bool blindCloseState)
        {
            if (blindCloseState)
            {
                return this.BlindSCAsClose;
            }
            else
            {
                return this.BlindSCAsOpen;
            }
        }

        /// <summary>
        /// Unlike the RoomStructure season accessors, a season other than 夏期 or 冬期 gives null here
        /// instead of the winter value; AlphaO, AlphaI and GammaTotal use the same rule.
        /// </summary>
        public decimal? K(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.SummerK;
                case SeasonType.冬期:
                    return this.WinterK;
                default :
                    return null;
            }
        }

        public decimal? AlphaO(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.SummerAlphaO;
                case SeasonType.冬期:
                    return this.WinterAlphaO;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns 1 / AlphaO(season) rounded to three places with midpoints away from zero. A null
        /// coefficient counts as zero, and zero gives null, so no division by zero occurs. For
        /// example an alpha of 23 gives 1/23 = 0.04347…, rounded to 0.043.
        /// </summary>
        public decimal? AlphaOGamma(SeasonType season)
        {
            decimal? tempAlphaO = AlphaO(season);
            var value = tempAlphaO.GetValueOrDefault(decimal.Zero);
            if (value != decimal.Zero)
            {
                return Math.Round((decimal.One / value), 3, MidpointRounding.AwayFromZero);
            }
            else
            {
                return null;
            }
        }

        public decimal? AlphaI(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.SummerAlphaI;
                case SeasonType.冬期:
                    return this.WinterAlphaI;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same reciprocal rule as AlphaOGamma, applied to the inner coefficient; an alpha of 9
        /// gives 0.111… rounded to 0.111, and an alpha of 8 gives exactly 0.125.
        /// </summary>
        public decimal? AlphaIGamma(SeasonType season)
        {
            decimal? tempAlphaI = AlphaI(season);
            var value = tempAlphaI.GetValueOrDefault(decimal.Zero);
            if (value != decimal.Zero)
            {
                return Math.Round((decimal.One / value), 3, MidpointRounding.AwayFromZero);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Σ5γ
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? GammaTotal(SeasonType season)
        {
            // Stays null unless a season case matches; the default branch returns null at once.
            decimal? value = null;
            switch (season)
            {
                case SeasonType.夏期:
                    value = this.SummerGammaTotal;
                    break;
                case SeasonType.冬期:
                    value = this.WinterGammaTotal;
                    break;
                default:
                    return null;
            }
            return value;
        }
        #endregion
    }
}

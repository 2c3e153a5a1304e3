/*
 * Describes one wall or window construction: glass and blind choices, shading coefficients for
 * blind open and closed, per-season surface heat-transfer coefficients, a manual total resistance,
 * K values and orientation. The season accessors return the summer or winter field and give null
 * for any season other than 夏期 or 冬期, unlike IndoorCondition, which falls back to winter.
 * AlphaOGamma and AlphaIGamma turn the coefficients into resistances by taking reciprocals, and
 * Clone returns a separate instance filled through the reflection helper.
 */
using System;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using AlriDex.Common;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 壁体情報を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class StructureInfo : WallEntity
    {
        #region プロパティ

        /// <summary>
        /// 壁体ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 種類
        /// </summary>
        [DataMember]
        public virtual ComponentTypes StructureKind { get; set; }

        /// <summary>
        /// ガラス種類 
        /// </summary>
        [DataMember]
        public virtual string GlassID { get; set; }

        /// <summary>
        /// ガラス種類 
        /// </summary>
        [DataMember]
        public virtual string GlassName { get; set; }

        /// <summary>
        /// ガラス窓
        /// </summary>
        [DataMember]
        public GlassType GlassType { get; set; }

        /// <summary>
        /// 窓ブラインド種類 
        /// </summary>
        [DataMember]
        public virtual BlindType BlindType { get; set; }

        /// <summary>
        /// ネットガラス率
        /// </summary>
        [DataMember]
        public decimal? NetGlassRate { get; set; }

        /// <summary>
        /// 代表窓ID
        /// </summary>
        [DataMember]
        public virtual int DefaultWindowRoofID { get; set; }

        /// <summary>
        /// 当たる壁の種類
        /// </summary>
        [DataMember]
        public virtual ETDWallType ETDWallType { get; set; }

        /// <summary>
        /// ブラインドを開けた時のSC値
        /// </summary>
        [DataMember]
        public virtual decimal? BlindSCAsOpen { get; set; }

        /// <summary>
        /// ブラインドを閉じた時のSC値
        /// </summary>
        [DataMember]
        public virtual decimal? BlindSCAsClose { get; set; }

        /// <summary>
        /// 夏期ガラスK値のブラインドタイプ
        /// </summary>
        [DataMember]
        public virtual BlindExistType SummerGlassKType { get; set; }

        /// <summary>
        /// 冬期ガラスK値のブラインドタイプ
        /// </summary>
        [DataMember]
        public virtual BlindExistType WinterGlassKType { get; set; }

        /// <summary>
        /// 夏期表面熱伝達率
        /// </summary>
        [DataMember]
        public decimal? SummerAlphaO { get; set; }

        /// <summary>
        /// 冬期表面熱伝率
        /// </summary>
        [DataMember]
        public decimal? WinterAlphaO { get; set; }

        /// <summary>
        /// 夏期熱伝達率
        /// </summary>
        [DataMember]
        public decimal? SummerAlphaI { get; set; }      

        /// <summary>
        /// 冬期熱伝達率
        /// </summary>
        [DataMember]
        public decimal? WinterAlphaI { get; set; }

        /// <summary>
        /// 夏期の熱抵抗γTotalの手動入力値
        /// </summary>
        [DataMember]
        public decimal? SummerGammaTotal { get; set; }

        /// <summary>
        /// 冬期の熱抵抗γTotalの手動入力値
        /// </summary>
        [DataMember]
        public decimal? WinterGammaTotal { get; set; }
        
        /// <summary>
        /// 夏期K値
        /// </summary>
        [DataMember]
        public virtual decimal? SummerK { get; set; }

        /// <summary>
        /// 冬期K値
        /// </summary>
        [DataMember]
        public virtual decimal? WinterK { get; set; }

        /// <summary>
        /// 窓K値直接入力
        /// </summary>
        [DataMember]
        public virtual bool DirectInputK { get; set; }

        /// <summary>
        /// 方位
        /// </summary>
        [DataMember]
        public virtual OrientationType PictureOrientation { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public virtual string Note { get; set; }
        #endregion


        /// <summary>
        /// ブラインドの状態 trueの場合は閉の状態 falseの場合は開の状態
        /// </summary>
        /// <param name="blindCloseState"></param>
        /// <returns></returns>
        public decimal? BlindSC(bool blindCloseState)
        {
            // true selects the closed-blind coefficient and false the open one; a null in the
            // chosen field comes back as null without the other field being tried.
            if (blindCloseState)
            {
                return BlindSCAsClose;
            }
            else
            {
                return BlindSCAsOpen;
            }
        }

        /// <summary>
        /// 指定した季節のK値を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? K(SeasonType season)
        {
            // Example: SummerK 3.5 and WinterK 4.2 give 3.5 for 夏期 and 4.2 for 冬期.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerK;
                case SeasonType.冬期:
                    return WinterK;
                // Any season other than 夏期 or 冬期 gives null, so to callers null means either not
                // entered or season not handled.
                default:
                    return default(decimal?);
            }
        }

        /// <summary>
        /// 指定した季節の表面熱伝達率を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? AlphaO(SeasonType season)
        {
            // Same season rule as K: summer and winter coefficients only, null for anything else,
            // which AlphaOGamma then passes on as null.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerAlphaO;
                case SeasonType.冬期:
                    return WinterAlphaO;
                default:
                    return default(decimal?);
            }
        }

        /// <summary>
        /// Outside resistance as 1/alphaO, rounded to three decimals with halves away from zero.
        /// Example: alphaO 23 gives 0.0434… → 0.043; alphaO 16 gives exactly 0.0625 → 0.063, where
        /// banker's rounding would give 0.062.
        /// </summary>
        public decimal? AlphaOGamma(SeasonType season)
        {
            var alphaO = AlphaO(season);
            // A null coefficient becomes 0 here, so null and zero take the same branch below.
            var alphaOVal = alphaO.GetValueOrDefault(0);

            // Guards the division: 1.0M / 0 would throw DivideByZeroException, so a zero or
            // missing coefficient yields null instead.
            if(alphaOVal != 0)
            {
                return Math.Round(1.0M / alphaOVal, 3, MidpointRounding.AwayFromZero);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 指定した季節の熱伝達率を取得
        /// </summary> 
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? AlphaI(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerAlphaI;
                case SeasonType.冬期:
                    return WinterAlphaI;
                default:
                    return default(decimal?);
            }
        }

        /// <summary>
        /// Inside resistance, computed the same way as AlphaOGamma; for example alphaI 9 gives
        /// 0.111… → 0.111, and a null or zero coefficient gives null.
        /// </summary>
        public decimal? AlphaIGamma(SeasonType season)
        {
            var alphaI = AlphaI(season);
            var alphaIVal = alphaI.GetValueOrDefault(0);

            if (alphaIVal != 0)
            {
                return Math.Round(1.0M / alphaIVal, 3, MidpointRounding.AwayFromZero);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns only the manually entered total resistance for the season; nothing here sums
        /// AlphaOGamma, AlphaIGamma and layer resistances, so null means no manual value was
        /// entered or the season is neither 夏期 nor 冬期.
        /// </summary>
        public decimal? GammaTotal(SeasonType season)
        {
            decimal? value = default(decimal?);
            switch (season)
            {
                case SeasonType.夏期:
                    value = SummerGammaTotal;
                    break;
                case SeasonType.冬期:
                    value = WinterGammaTotal;
                    break;
                default:
                    return default(decimal?);
            }
            return value;
        }

        /// <summary>
        /// Creates a new StructureInfo and passes this instance and the new one to
        /// ReflectionUtility.OverrideDifferentValueProperty; that helper decides what is carried
        /// over and whether referenced objects end up shared.
        /// </summary>
        public StructureInfo Clone()
        {
            var cloneTarget = new StructureInfo();

            ReflectionUtility.OverrideDifferentValueProperty(this, cloneTarget);

            return cloneTarget;
        }
    }
}

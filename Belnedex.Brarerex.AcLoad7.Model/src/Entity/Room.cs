/*
 * Holds one room's serializable input data for load calculation, extending RoomEntity with indoor
 * conditions, lighting, human, other, draft and outdoor-air load inputs, correction coefficients
 * and load-aggregation settings. Most values are nullable decimals kept in summer/winter or
 * sensible/latent style pairs. Small selector methods pick one member of a pair from a SeasonType,
 * AirconType, HeatType or InnerLoadType argument, so callers can run one calculation path for
 * either case. A few helpers derive values: LightingLoadCorrected turns two illuminance values
 * into a ratio, MinusFilter clamps negative loads by a per-season setting, and DirectionCoef and
 * OtherTotalDirection read comma-separated strings keyed by direction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CommonEntity = Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    #region Room
    /// <summary>
    /// 室エンティティ
    /// </summary>
    [DataContract]
    public class Room : Belnedex.CommonEntity.RoomEntity
    {
        #region 室基本情報

        /// <summary>
        /// Within this class, members with a bare DataMember have no Order, so
        /// DataContractSerializer writes them first, alphabetically, and then writes the members
        /// that carry an Order in ascending Order; the numbered Order values in the lighting,
        /// inner-load, outdoor-air and humidification sections only sort among themselves.
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }
        [DataMember]
        public int ViewOrder { get; set; }
        [DataMember]
        public virtual string Number { get; set; }
        [DataMember]
        public virtual string FloorName { get; set; }
        [DataMember]
        public virtual string AreaExpression { get; set; }
        [DataMember]
        public virtual decimal? FloorHeight { get; set; }
        [DataMember]
        public virtual int? RoomCount { get; set; }

        [DataMember]
        public virtual int IndoorConditionGroupID { get; set; }
        [DataMember]
        public virtual int IndoorConditionRoomID { get; set; }

        /// <summary>
        /// The four summer values and the four winter values below are read through the season
        /// selectors that follow; each Summer member has a Winter member with the same suffix,
        /// which keeps those selectors symmetric.
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerDB { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionSummerRH { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionSummerH { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionSummerX { get; set; }

        /// <summary>
        /// Winter members mirror the summer ones above; every selector below returns these for any
        /// SeasonType other than 夏期.
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterDB { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionWinterRH { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionWinterH { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionWinterX { get; set; }

        /// <summary>
        /// Returns IndoorConditionSummerDB for SeasonType.夏期; 冬期 and any other value, including an
        /// undefined cast integer, fall through to the winter field, so the result is null only
        /// when the chosen field itself is null.
        /// </summary>
        public decimal? IndoorConditionDB(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.IndoorConditionSummerDB;
                case SeasonType.冬期:
                default:
                    return this.IndoorConditionWinterDB;
            }
        }
        /// <summary>
        /// Same season dispatch as IndoorConditionDB, applied to the RH pair.
        /// </summary>
        public decimal? IndoorConditionTempRH(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.IndoorConditionSummerRH;
                case SeasonType.冬期:
                default:
                    return this.IndoorConditionWinterRH;
            }
        }
        /// <summary>
        /// Same season dispatch as IndoorConditionDB, applied to the H pair.
        /// </summary>
        public decimal? IndoorConditionTempH(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.IndoorConditionSummerH;
                case SeasonType.冬期:
                default:
                    return this.IndoorConditionWinterH;
            }
        }
        /// <summary>
        /// Same season dispatch as IndoorConditionDB, applied to the X pair.
        /// </summary>
        public decimal? IndoorConditionTempX(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.IndoorConditionSummerX;
                case SeasonType.冬期:
                default:
                    return this.IndoorConditionWinterX;
            }
        }

        /// <summary>
        /// Corrected values mirror the uncorrected ones field for field; nothing in this class
        /// derives one from the other, so whoever fills them decides whether they differ.
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerCorrectedDB { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionSummerCorrectedRH { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionSummerCorrectedH { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionSummerCorrectedX { get; set; }

        /// <summary>
        /// Winter counterparts of the corrected summer values, returned for every season other than
        /// 夏期.
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterCorrectedDB { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionWinterCorrectedRH { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionWinterCorrectedH { get; set; }
        [DataMember]
        public virtual decimal? IndoorConditionWinterCorrectedX { get; set; }

        /// <summary>
        /// Season dispatch over the corrected DB pair, with the same winter fallback for every
        /// value other than 夏期.
        /// </summary>
        public decimal? IndoorConditionCorrectedDB(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.IndoorConditionSummerCorrectedDB;
                case SeasonType.冬期:
                default:
                    return this.IndoorConditionWinterCorrectedDB;
            }
        }
        /// <summary>
        /// Corrected RH pair, same dispatch rule.
        /// </summary>
        public decimal? IndoorConditionCorrectedRH(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.IndoorConditionSummerCorrectedRH;
                case SeasonType.冬期:
                default:
                    return this.IndoorConditionWinterCorrectedRH;
            }
        }
        /// <summary>
        /// Corrected H pair, same dispatch rule.
        /// </summary>
        public decimal? IndoorConditionCorrectedH(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.IndoorConditionSummerCorrectedH;
                case SeasonType.冬期:
                default:
                    return this.IndoorConditionWinterCorrectedH;
            }
        }
        /// <summary>
        /// Corrected X pair, same dispatch rule.
        /// </summary>
        public decimal? IndoorConditionCorrectedX(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return this.IndoorConditionSummerCorrectedX;
                case SeasonType.冬期:
                default:
                    return this.IndoorConditionWinterCorrectedX;
            }
        }

        #endregion

        #region 照明負荷情報

        /// <summary>
        /// 照明負荷用の室ID
        /// （最初から設定されている場合のみ、計算に用いる）
        /// </summary>
        [DataMember(Order = 0)]
        public virtual int LightingLoadRoomID { get; set; }

        /// <summary>
        /// 消費電力（当該室）（W/基or灯）
        /// </summary>
        [DataMember(Order = 1)]
        public virtual decimal? LightingLoadPowerConsumptionPerUnit { get; set; }

        /// <summary>
        /// 基数または灯数
        /// </summary>
        [DataMember(Order = 2)]
        public virtual int? LightingLoadUnitCount { get; set; }

        /// <summary>
        /// 照明器具の発熱分類
        /// </summary>
        [DataMember(Order = 3)]
        public virtual LightingLoadType? LightingLoadType { get; set; }

        /// <summary>
        /// 基準照度
        /// </summary>
        [DataMember(Order = 4)]
        public virtual decimal? LightingLoadStandardIllumination { get; set; }

        /// <summary>
        /// 消費電力（総合）（W）
        /// </summary>
        [DataMember(Order = 5)]
        public virtual decimal? LightingLoadPowerConsumption { get; set; }

        /// <summary>
        /// 補正後の照度
        /// </summary>
        [DataMember(Order = 6)]
        public virtual decimal? LightingLoadCorrectedIllumination { get; set; }

        /// <summary>
        /// 補正係数
        /// </summary>
        [DataMember(Order = 7)]
        public virtual decimal? LightingLoadcorrectionCoef { get; set; }

        /// <summary>
        /// 床面積当たりの消費電力（W/m2）
        /// </summary>
        [DataMember(Order = 8)]
        public virtual decimal? LightingLoadPowerConsumptionPerSquareMeter { get; set; }

        /// <summary>
        /// 対象室の消費電力（W）
        /// </summary>
        [DataMember(Order = 9)]
        public virtual decimal? LightingLoadPowerConsumptionPerRoom { get; set; }

        /// <summary>
        /// 補正済みのか
        /// </summary>
        /// <returns>補正済みの場合は補正後の照度／基準照度
        /// 未補正の場合は1</returns>
        public decimal LightingLoadCorrected()
        {
            // Starts at one, so a missing or zero standard illuminance, or two equal values,
            // yields the neutral factor 1 without dividing.
            decimal result = decimal.One;
            // Null illuminance values are read as zero.
            decimal standard =
                LightingLoadStandardIllumination.HasValue
                ? LightingLoadStandardIllumination.Value
                : decimal.Zero;
            decimal corrected =
                LightingLoadCorrectedIllumination.HasValue
                ? LightingLoadCorrectedIllumination.Value
                : decimal.Zero;
            // The zero check guards the division; the inequality check only skips work, since
            // equal values would divide to 1 anyway. Example: standard 500 and corrected 750 gives
            // 1.5; standard 300 and corrected 200 gives 0.666..., which rounds to 0.67; standard
            // 500 with corrected null gives 0.
            if (standard != corrected && standard != decimal.Zero)
            {
                // Rounded to two decimals with halves away from zero, so a ratio of 0.125 becomes
                // 0.13 rather than the banker's-rounding 0.12.
                result = Math.Round(corrected / standard, 2, MidpointRounding.AwayFromZero);
            }
            return result;
        }

        #endregion

        #region 人体負荷情報

        /// <summary>
        /// 人体負荷用の室ID
        /// </summary>
        [DataMember]
        public virtual int HumanLoadRoomID { get; set; }

        /// <summary>
        /// 人体密度（人/㎡）
        /// </summary>
        [DataMember]
        public virtual decimal? HumanLoadPeopleDensity { get; set; }

        /// <summary>
        /// 人員（人）
        /// </summary>
        [DataMember]
        public virtual decimal? HumanLoadPeopleCount { get; set; }

        /// <summary>
        /// 顕熱
        /// </summary>
        [DataMember]
        public virtual decimal? HumanLoadSH { get; set; }

        /// <summary>
        /// 潜熱
        /// </summary>
        [DataMember]
        public virtual decimal? HumanLoadLH { get; set; }

        /// <summary>
        /// Maps HeatType.顕熱 to HumanLoadSH and 潜熱 to HumanLoadLH; any other HeatType value returns
        /// null, unlike the season selectors, which fall back to winter.
        /// </summary>
        public decimal? HumanLoad(HeatType heat)
        {
            switch (heat)
            {
                case HeatType.顕熱:
                    return HumanLoadSH;
                case HeatType.潜熱:
                    return HumanLoadLH;
                default:
                    return null;
            }
        }

        #endregion

        #region その他の負荷

        /// <summary>
        /// その他の負荷用の室ID
        /// </summary>
        [DataMember]
        public virtual int OtherLoadRoomID { get; set; }

        /// <summary>
        /// OA機器消費電力（W/m2）
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadOAPowerConsumption { get; set; }

        /// <summary>
        /// OA機器負荷率（%）
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadOALoadRate { get; set; }

        /// <summary>
        /// 大機器消費電力
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadLargePowerConsumption { get; set; }

        /// <summary>
        /// 大機器負荷率（%）
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadLargeLoadRate { get; set; }

        /// <summary>
        /// 顕熱（W）
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadSH { get; set; }

        /// <summary>
        /// 潜熱（W）
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadLH { get; set; }

        /// <summary>
        /// Same HeatType dispatch as HumanLoad over OtherLoadSH and OtherLoadLH, returning null for
        /// values outside the two named cases.
        /// </summary>
        public decimal? OtherLoad(HeatType heat)
        {
            switch (heat)
            {
                case HeatType.顕熱:
                    return OtherLoadSH;
                case HeatType.潜熱:
                    return OtherLoadLH;
                default:
                    return null;
            }
        }
        #endregion

        #region 隙間風負荷情報

        /// <summary>
        /// 計算区分
        /// </summary>
        [DataMember]
        public virtual SashDraftCalcType DraftLoadSashCalcCategory { get; set; }

        /// <summary>
        /// 風向
        /// </summary>
        [DataMember]
        public virtual SashDraftDirectionType DraftLoadSashDirection { get; set; }

        /// <summary>
        /// 夏期風速
        /// </summary>
        [DataMember]
        public virtual WindSpeedType DraftLoadSashSummerWindSpeed { get; set; }

        /// <summary>
        /// 冬期風速
        /// </summary>
        [DataMember]
        public virtual WindSpeedType DraftLoadSashWinterWindSpeed { get; set; }

        /// <summary>
        /// Returns a non-nullable WindSpeedType. 夏期 picks the summer speed and every other
        /// SeasonType value picks the winter one, so an unset field comes back as the enum's zero
        /// value rather than null.
        /// </summary>
        public WindSpeedType DraftLoadSashWindSpeed(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return DraftLoadSashSummerWindSpeed;
                case SeasonType.冬期:
                default:
                    return DraftLoadSashWinterWindSpeed;
            }
        }

        #endregion

        #region 外気負荷

        /// <summary>
        /// 一人当たりの外気量（m3/h/人）
        /// </summary>
        [DataMember(Order = 16)]
        public virtual decimal? OutdoorAirPerPpeople { get; set; }

        /// <summary>
        /// 室あたりの外気量（m3/h）
        /// </summary>
        [DataMember(Order = 17)]
        public virtual decimal? OutdoorAirPerRoom { get; set; }

        /// <summary>
        /// 室内空気・換気回数（回/h）
        /// </summary>
        [DataMember(Order = 18)]
        public virtual decimal? OutdoorAirTimes { get; set; }

        /// <summary>
        /// 室あたりの外気量（換気）（m3/h）
        /// </summary>
        [DataMember(Order = 19)]
        public virtual decimal? OutdoorAirPerRoomVentilation { get; set; }

        /// <summary>
        /// 設計用風量
        /// </summary>
        [DataMember(Order = 20)]
        public virtual decimal? OutdoorAirRequired { get; set; }

        /// <summary>
        /// 計算設計用風量を直接入力とするフラグ
        /// 計算する場合は FALSE
        /// </summary>
        [DataMember(Order = 21)]
        public virtual bool OutdoorAirDesignIsDirect { get; set; }

        /// <summary>
        /// 計算用設計風量
        /// </summary>
        [DataMember(Order = 22)]
        public virtual decimal? OutdoorAirDesign { get; set; }

        /// <summary>
        /// 外気量を計算するか否かのフラグ
        /// </summary>
        [DataMember(Order = 15)]
        public virtual bool OutdoorAirIsCalc { get; set; }

        /// <summary>
        /// 比率（夏期）
        /// </summary>
        [DataMember(Order = 23)]
        public virtual decimal? OutdoorAirSummerRate { get; set; }

        /// <summary>
        /// 比率（冬期）
        /// </summary>
        [DataMember(Order = 24)]
        public virtual decimal? OutdoorAirWinterRate { get; set; }

        /// <summary>
        /// There is no explicit 冬期 case here; every value other than 夏期 returns
        /// OutdoorAirWinterRate, which gives the same result as the other season selectors.
        /// </summary>
        public decimal? OutdoorAirRate(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.夏期:
                    return OutdoorAirSummerRate;
                default:
                    return OutdoorAirWinterRate;
            }
        }

        /// <summary>
        /// 比率
        /// </summary>
        [DataMember(Order = 25)]
        public virtual decimal? OutdoorAirPassingRate { get; set; }

        /// <summary>
        /// 室必要加湿量（kg/h）
        /// </summary>
        [DataMember]
        public virtual decimal? Humidification { get; set; }
        #endregion

        #region 図面・配置情報

        /// <summary>
        /// システム条件指定
        /// </summary>
        [DataMember]
        public virtual AirconCalcType AirconCalcType { get; set; }

        /// <summary>
        /// 天井温度補正条件
        /// </summary>
        [DataMember]
        public virtual CeilingTempCorrectionConditionType CeilingTempCorrectionCondition { get; set; }

        /// <summary>
        /// 天井温度補正係数　直接入力
        /// </summary>
        [DataMember]
        public virtual decimal? CeilingTempCorrectionCoefDirectInput { get; set; }

        /// <summary>
        /// 天井温度補正係数　検索値
        /// </summary>
        [DataMember]
        public virtual decimal? CeilingTempCorrectionCoefSearch { get; set; }

        /// <summary>
        /// 冷房補正係数：夏期余裕率
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefSummarMargin { get; set; }

        /// <summary>
        /// 冷房補正係数：冬期余裕率
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefWinterMargin { get; set; }

        /// <summary>
        /// 余裕率取得
        /// </summary>
        public decimal? SHLoadCorrectionCoefMargin(AirconType aircon)
        {
            // Selects by AirconType rather than season: 冷房 reads the Summar margin and every other
            // AirconType value reads the winter margin.
            switch (aircon)
            {
                case AirconType.冷房:
                    return
                        this.SHLoadCorrectionCoefSummarMargin;
                default:
                    return
                        this.SHLoadCorrectionCoefWinterMargin;
            }
        }

        /// <summary>
        /// 冷房補正係数：夏期間欠運転
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefSummarIntermittent { get; set; }

        /// <summary>
        /// 冷房補正係数：冬期間欠運転
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefWinterIntermittent { get; set; }

        /// <summary>
        /// 間欠運転　補正値
        /// </summary>
        public decimal? SHLoadCorrectionCoefIntermittent(AirconType aircon)
        {
            // Same AirconType split as SHLoadCorrectionCoefMargin, applied to the
            // intermittent-operation pair.
            switch (aircon)
            {
                case AirconType.冷房:
                    return
                        this.SHLoadCorrectionCoefSummarIntermittent;
                default:
                    return
                        this.SHLoadCorrectionCoefWinterIntermittent;
            }
        }

        /// <summary>
        /// 冷房補正係数：夏期冷房空気供給機
        /// 現在はSummer固定
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefSummerFun { get; set; }

        /// <summary>
        /// 方位別補正係数CSV ※Room画面では未使用
        /// 室内負荷計算用の補正係数は構造体情報の補正係数を利用する
        /// </summary>
        [DataMember]
        public virtual string DirectionCoefCsv { get; set; }
        /// <summary>
        /// Looks up one coefficient in DirectionCoefCsv by the direction's position relative to the
        /// lowest DirectionTypes value. DirectionCoefCsv must be non-null and hold an entry for
        /// every direction up to the one requested.
        /// </summary>
        public decimal? DirectionCoef(CommonEntity.Building.DirectionTypes direction)
        {
            // Split keeps empty entries, so "1.1,,0.9" has three slots, and the middle one reads
            // as null below.
            string[] directons = this.DirectionCoefCsv.Split(',');
            int directionTypeMin = 0;

            // Enum.GetValues returns values sorted by unsigned magnitude, so for non-negative
            // codes the first value taken before the break is the lowest code, which becomes the
            // offset for indexing.
            foreach (object o in Enum.GetValues(
                typeof(CommonEntity.Building.DirectionTypes)))
            {
                directionTypeMin = (int)(CommonEntity.Building.DirectionTypes)o;
                break;
            }

            // Example: if the lowest code is 1 and direction has code 4, index 3 (the fourth
            // entry) is read; a CSV with fewer entries than that throws IndexOutOfRangeException.
            var stringDirection = directons[(int)direction - directionTypeMin];

            // An empty entry returns null; any other entry goes to decimal.Parse under the current
            // culture, so text it cannot parse throws FormatException.
            return stringDirection == "" ? null : new decimal?(decimal.Parse(stringDirection));
        }

        /// <summary>
        /// ブラインド開閉区分(南面)
        /// </summary>
        [DataMember]
        public virtual BlindOpenType BlindAt9OpenCloseType { get; set; }

        /// <summary>
        /// ブラインド開閉区分(南面以外)
        /// </summary>
        [DataMember]
        public virtual BlindOpenType BlindOtherAt9OpenCloseType { get; set; }

        /// <summary>
        /// 日除け効果係数
        /// </summary>
        [DataMember]
        public virtual decimal? BlindSolarHeatValue { get; set; }

        #endregion

        #region 室内負荷情報

        /// <summary>
        /// 冬期 室内負荷（OA機器・照明等） 計算するか
        /// </summary>
        [DataMember(Order = 10)]
        public virtual bool WinterInnerIsCalc { get; set; }

        /// <summary>
        /// 冬期 室内負荷（照明負荷）
        /// </summary>
        [DataMember(Order = 11)]
        public virtual decimal? WinterInnerLightingLoadRate { get; set; }

        /// <summary>
        /// 冬期 室内負荷（人体負荷）
        /// </summary>
        [DataMember(Order = 12)]
        public virtual decimal? WinterInnerHumanLoadRate { get; set; }

        /// <summary>
        /// 冬期 室内負荷（OA機器・厨房等）
        /// </summary>
        [DataMember(Order = 13)]
        public virtual decimal? WinterInnerOtherLoadAppliance { get; set; }

        /// <summary>
        /// 冬期 室内負荷（照明器具からの放熱）
        /// </summary>
        [DataMember(Order = 14)]
        public virtual decimal? WinterInnerOtherLoadOther { get; set; }

        /// <summary>
        /// Maps each of the four InnerLoadType cases to its winter inner-load field and returns
        /// null for any other value; this class has no summer counterpart.
        /// </summary>
        public decimal? WinterInnerLoad(InnerLoadType innerLoad)
        {
            switch (innerLoad)
            {
                case InnerLoadType.照明負荷:
                    return WinterInnerLightingLoadRate;
                case InnerLoadType.人体負荷:
                    return WinterInnerHumanLoadRate;
                case InnerLoadType.機器負荷:
                    return WinterInnerOtherLoadAppliance;
                case InnerLoadType.その他負荷:
                    return WinterInnerOtherLoadOther;
                default:
                    return null;
            }
        }

        ///<summary>
        /// 室負荷集計「マイナス負荷」のタイプ（夏）
        /// </summary>
        [DataMember]
        public virtual LoadValueMinusType MinusTypeSummer { get; set; }

        ///<summary>
        /// 室負荷集計「マイナス負荷」のタイプ（冬）
        /// </summary>
        [DataMember]
        public virtual LoadValueMinusType MinusTypeWinter { get; set; }

        ///<summary>
        /// 室負荷集計「マイナス負荷」のタイプ
        /// </summary>
        public LoadValueMinusType MinusType(AirconType aircon)
        {
            // Chooses the minus-load type by AirconType: 冷房 reads MinusTypeSummer, and every other
            // value reads MinusTypeWinter.
            switch (aircon)
            {
                case AirconType.冷房:
                    return MinusTypeSummer;
                default:
                    return MinusTypeWinter;
            }
        }

        /// <summary>
        /// Applies the MinusType setting for the given AirconType to one load value.
        /// </summary>
        public decimal MinusFilter(AirconType aircon, decimal loadValue)
        {
            var resultValue = loadValue;

            // Only the ゼロにする type changes anything, and only for negative input: -120 becomes 0,
            // while -120 under any other type, and any zero or positive value, is returned
            // unchanged.
            if (MinusType(aircon) == LoadValueMinusType.ゼロにする
                && loadValue < decimal.Zero)
            {
                resultValue = decimal.Zero;
            }
            return resultValue;
        }

        #endregion

        [DataMember]
        public virtual bool AllTimeAirconIsCalc { get; set; }

        #region 加湿関連

        /// <summary>
        /// 加湿計算をするかどうか
        /// 他システムとの流用はケアしなくてもよい
        /// </summary>
        [DataMember(Order = 26)]
        public virtual bool HumidificationIsCalc { get; set; }

        /// <summary>
        /// 室必要加湿量SH比率（%）
        /// </summary>
        [DataMember(Order = 27)]
        public virtual decimal? HumidificationShRate { get; set; }

        #endregion

        /// <summary>
        /// 上屋のゾーン情報
        /// </summary>
        [DataMember]
        public virtual int ZoneID { get; set; }

        #region 拡張

        #region その他

        #region 備考

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public virtual string Note { get; set; }

        #endregion

        #region 付加
        /// <summary>
        /// 空調機負荷集計対象区分
        /// </summary>
        [DataMember]
        public virtual RoomLoadTotalType RoomLoadTotalCategory { get; set; }

        #endregion

        /// <summary>
        /// 空調機負荷集計対象区分で方位指定を行う場合で
        /// 「その他」を選択した場合、あるいは下屋の場合に保持するプロパティ
        /// 空調機負荷集計の方位指定をした際に保持する
        /// 対象となる方位コードをコンマ区切りで連続して格納する
        /// </summary>
        [DataMember]
        public virtual string OtherTotalDirections { get; set; }

        /// <summary>
        /// 指定の方位がOtherTotalDirectionsプロパティに存在するか確認
        /// </summary>
        public bool OtherTotalDirection(
            CommonEntity.Building.DirectionTypes? direction)
        {
            // The null check and the range test, which compares by the enum's numeric order from
            // 水平 to 下屋南, run before OtherTotalDirections is read, so that string only has to be
            // non-null when the direction lies inside the range.
            if (direction != null && direction >=
                CommonEntity.Building.DirectionTypes.水平 &&
                direction <= CommonEntity.Building.DirectionTypes.下屋南)
            {
                // Matches the direction's integer code as exact text against each comma-separated
                // entry. With OtherTotalDirections "1,3,5", a direction whose code is 3 returns
                // true; an entry written " 3" would not match, because Split does not trim.
                if (Array.IndexOf(this.OtherTotalDirections.Split(
                    ','), ((int)direction).ToString()) >= 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        #endregion
        #endregion

        #region 室形状情報

        /// <summary>
        /// 室構造
        /// </summary>
        public List<RoomStructure> RoomStructures { get; set; } = new List<RoomStructure>();

        /// <summary>
        /// 戻り値用：ゾーン情報
        /// </summary>
        public Zone ZoneInfo { get; set; }

        #endregion

        /// <summary>
        /// Gives a new Room an empty RoomStructures list and a fresh Zone, so callers can add
        /// structures and read ZoneInfo without null checks. RoomStructures and ZoneInfo carry no
        /// DataMember attribute, and DataContractSerializer does not run this constructor when it
        /// deserializes a Room.
        /// </summary>
        public Room()
        {
            this.RoomStructures = new List<RoomStructure>();
            this.ZoneInfo = new Zone();
        }

    }
    #endregion
}

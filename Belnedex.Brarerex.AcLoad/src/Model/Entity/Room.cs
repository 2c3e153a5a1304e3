/*
 * Serializable record for one room in the air-conditioning load calculation. It holds the room's
 * indoor and corrected indoor conditions, its lighting, human, equipment, draft, outdoor-air,
 * ceiling-correction, blind, winter internal-gain and aggregation settings. Most paired summer and
 * winter fields are read through selector methods, which return the summer member for the summer
 * enum value and the winter member for any other value. A few members compute rather than select:
 * LightingLoadCorrected derives an illuminance ratio, DirectionCoef and OtherTotalDirection read
 * comma-separated strings keyed by DirectionTypes values, MinusFilter clamps negative loads, and
 * Clone builds a copy through ReflectionUtility.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using System.Xml.Serialization;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 室一覧リストアイテムEntity
    /// </summary>
    [DataContract]
    public class Room : RoomEntity
    {
        #region 室一覧
        /// <summary>
        /// 室ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }
        /// <summary>
        /// 番号
        /// </summary>
        [DataMember]
        public virtual string Number { get; set; }
        /// <summary>
        /// 階
        /// </summary>
        [DataMember]
        public virtual string FloorName { get; set; }
        /// <summary>
        /// 面積表記
        /// </summary>
        [DataMember]
        public virtual string AreaExpression { get; set; }
        /// <summary>
        /// 階高
        /// </summary>
        [DataMember]
        public virtual decimal? FloorHeight { get; set; }
        /// <summary>
        /// 同じ室数
        /// </summary>
        [DataMember]
        public virtual int? RoomCount { get; set; }

        /// <summary>
        /// 室内条件室ID
        /// </summary>
        [DataMember]
        public virtual int IndoorConditionRoomID { get; set; }
        /// <summary>
        /// 室内条件夏季室内温(DB)℃
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerDB { get; set; }
        /// <summary>
        /// 室内条件夏季相対湿度%
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerRH { get; set; }
        /// <summary>
        /// 室内条件夏季エンタルピkJ/kg
        ///  床面積当たりの冷房負荷にて算出された「床面積当たりの冷房負荷」÷「熱水量」を入力
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerH { get; set; }
        /// <summary>
        /// 室内条件夏季絶対湿度x
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerX { get; set; }
        /// <summary>
        /// 室内条件冬季室内温(DB)℃
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterDB { get; set; }
        /// <summary>
        /// 室内条件冬季相対湿度%
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterRH { get; set; }
        /// <summary>
        /// 室内条件冬季エンタルピkJ/kg,
        ///  床面積当たりの冷房負荷にて算出された「床面積当たりの冷房負荷」÷「熱水量」を入力
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterH { get; set; }
        /// <summary>
        /// 室内条件冬季絶対湿度x
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterX { get; set; }
        /// <summary>
        /// 設定して取得する
        /// 室内条件夏季室内温(DB)℃
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? IndoorConditionDB(SeasonType season)
        {
            // The seasonal selectors in this class share one rule: only SeasonType.Summer picks
            // the summer field, and any other SeasonType value returns the winter field. The
            // result is null when the chosen field is unset, so callers must handle null.
            if (season == SeasonType.Summer)
            {
                return this.IndoorConditionSummerDB;
            }
            return this.IndoorConditionWinterDB;
        }
        /// <summary>
        /// 設定して取得する
        /// 室内条件夏季相対湿度%or「-」
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? IndoorConditionTempRH(SeasonType season)
        {
            // Returns the stored relative humidity for the season, or null when it is unset; no
            // placeholder text is produced here.
            if (season == SeasonType.Summer)
            {
                return this.IndoorConditionSummerRH;
            }
            return this.IndoorConditionWinterRH;
        }
        /// <summary>
        /// 設定して取得する
        /// 室内条件夏季エンタルピkJ/kg,
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? IndoorConditionTempH(SeasonType season)
        {
            // Returns the enthalpy exactly as stored; nothing here derives it from the dry-bulb
            // temperature or the humidity.
            if (season == SeasonType.Summer)
            {
                return this.IndoorConditionSummerH;
            }
            return this.IndoorConditionWinterH;
        }
        /// <summary>
        /// 設定して取得する
        /// 室内条件夏季絶対湿度
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? IndoorConditionTempX(SeasonType season)
        {
            // Like the other three readers, this returns absolute humidity as stored, so DB, RH, H
            // and X are never checked against each other in this class.
            if (season == SeasonType.Summer)
            {
                return this.IndoorConditionSummerX;
            }
            return this.IndoorConditionWinterX;
        }
        /// <summary>
        /// 室内条件 補正室内条件夏室内温(DB)℃
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerCorrectedDB { get; set; }
        /// <summary>
        /// 室内条件 補正室内条件夏季相対湿度％
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerCorrectedRH { get; set; }
        /// <summary>
        /// 室内条件 補正室内条件夏季エンタルピkJ/kg,
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerCorrectedH { get; set; }
        /// <summary>
        /// 室内条件 補正室内条件夏季絶対湿度
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionSummerCorrectedX { get; set; }
        /// <summary>
        /// 室内条件 補正室内条件冬室内温(DB)℃
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterCorrectedDB { get; set; }
        /// <summary>
        /// 室内条件 補正室内条件冬季相対湿度％
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterCorrectedRH { get; set; }
        /// <summary>
        /// 室内条件 補正室内条件冬季エンタルピkJ/kg,
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterCorrectedH { get; set; }
        /// <summary>
        /// 室内条件冬季絶対湿度x
        /// </summary>
        [DataMember]
        public virtual decimal? IndoorConditionWinterCorrectedX { get; set; }
        /// <summary>
        /// 設定して取得する
        /// 室内条件夏季室内温(DB)℃
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? IndoorConditionCorrectedDB(SeasonType season)
        {
            // These are the corrected counterparts of the indoor-condition readers and follow the
            // same season rule. They read only the Corrected fields, so a room whose plain values
            // are set but whose corrected values are null gets null here instead of a fallback.
            if (season == SeasonType.Summer)
            {
                return this.IndoorConditionSummerCorrectedDB;
            }
            return this.IndoorConditionWinterCorrectedDB;
        }
        /// <summary>
        /// 設定して取得する
        /// 室内条件夏季相対湿度%or「-」
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? IndoorConditionCorrectedRH(SeasonType season)
        {
            // Corrected relative humidity: the summer field for Summer, the winter field for any
            // other season.
            if (season == SeasonType.Summer)
            {
                return this.IndoorConditionSummerCorrectedRH;
            }
            return this.IndoorConditionWinterCorrectedRH;
        }
        /// <summary>
        /// 設定して取得する
        /// 室内条件夏季エンタルピkJ/kg,
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? IndoorConditionCorrectedH(SeasonType season)
        {
            // Corrected enthalpy is returned as stored, with no recomputation from the corrected
            // DB or humidity values.
            if (season == SeasonType.Summer)
            {
                return this.IndoorConditionSummerCorrectedH;
            }
            return this.IndoorConditionWinterCorrectedH;
        }
        /// <summary>
        /// 設定して取得する
        /// 室内条件夏季絶対湿度
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? IndoorConditionCorrectedX(SeasonType season)
        {
            if (season == SeasonType.Summer)
            {
                return this.IndoorConditionSummerCorrectedX;
            }
            return this.IndoorConditionWinterCorrectedX;
        }
        /// <summary>
        /// 照明負荷 照明負荷室ID
        /// </summary>
        [DataMember(Order = 0)]
        public virtual int LightingLoadRoomID { get; set; }
        /// <summary>
        /// 照明負荷 点灯器具1個あたりの消費電力W
        /// </summary>
        [DataMember(Order = 1)]
        public virtual decimal? LightingLoadPowerConsumptionPerUnit { get; set; }
        /// <summary>
        /// 照明負荷 同一器具台数
        /// </summary>
        [DataMember(Order = 2)]
        public virtual int? LightingLoadUnitCount { get; set; }
        /// <summary>
        /// 照明負荷 照明負荷種別
        /// </summary>
        [DataMember(Order = 3)]
        public virtual LightingLoadType? LightingLoadType { get; set; }
        /// <summary>
        /// 照明負荷 基準照度Lx
        /// </summary>
        [DataMember(Order = 4)]
        public virtual decimal? LightingLoadStandardIllumination { get; set; }
        /// <summary>
        /// 照明負荷 照度補正前消費電力W
        /// </summary>
        [DataMember(Order = 5)]
        public virtual decimal? LightingLoadPowerConsumption { get; set; }
        /// <summary>
        /// 照明負荷 補正照度Lx
        /// </summary>
        [DataMember(Order = 6)]
        public virtual decimal? LightingLoadCorrectedIllumination { get; set; }
        /// <summary>
        /// 照明負荷 照度補正係数
        /// </summary>
        [DataMember(Order = 7)]
        public virtual decimal? LightingLoadcorrectionCoef { get; set; }
        /// <summary>
        /// 照明負荷 単位面積当たり消費電力W/m2
        /// </summary>
        [DataMember(Order = 8)]
        public virtual decimal? LightingLoadPowerConsumptionPerSquareMeter { get; set; }
        /// <summary>
        /// 照明負荷 消費電力 W
        /// </summary>
        [DataMember(Order = 9)]
        public virtual decimal? LightingLoadPowerConsumptionPerRoom { get; set; }
        /// <summary>
        /// 照度補正係数 取得する
        /// </summary>
        /// <returns></returns>
        public decimal LightingLoadCorrected()
        {

            // Starts at 1 so that the result is the neutral factor whenever no ratio can be taken.
            decimal Val2 = 1;
            // A missing standard illuminance is treated as 0, which the check below turns into the
            // default factor of 1 instead of a division.
            decimal Val3 = this.LightingLoadStandardIllumination.HasValue ? this.LightingLoadStandardIllumination.Value : 0;
            // A missing corrected illuminance is also treated as 0. With a nonzero standard this
            // yields a factor of 0, not 1.
            decimal Val4 = this.LightingLoadCorrectedIllumination.HasValue ? this.LightingLoadCorrectedIllumination.Value : 0;
            // Equal values skip the division because the ratio would be exactly 1. A zero standard
            // skips it because dividing by zero would throw DivideByZeroException.
            if ((Val3 != Val4) && (!(Val3 == 0)))
            {
                // Takes the ratio of corrected to standard illuminance, rounded to two decimals
                // with halves away from zero. For example, standard 750 and corrected 500 give
                // 0.666… and become 0.67; standard 800 and corrected 100 give 0.125 and become
                // 0.13.
                Val2 = Math.Round(Val4 / Val3, 2, MidpointRounding.AwayFromZero);
            }
            // The result is either 1 or the rounded ratio, and is never null, unlike the property
            // readers around it.
            return Val2;
        }
        /// <summary>
        /// 人体負荷 人体負荷室ID
        /// </summary>
        [DataMember]
        public virtual int HumanLoadRoomID { get; set; }
        /// <summary>
        /// 人体負荷 在室密度人/m2
        /// </summary>
        [DataMember]
        public virtual decimal? HumanLoadPeopleDensity { get; set; }
        /// <summary>
        /// 人体負荷 人員人
        /// </summary>
        [DataMember]
        public virtual decimal? HumanLoadPeopleCount { get; set; }
        /// <summary>
        /// 人体負荷 顕熱(W/人)
        /// </summary>
        [DataMember]
        public virtual decimal? HumanLoadSH { get; set; }
        /// <summary>
        /// 人体負荷 潜熱(W/人)
        /// </summary>
        [DataMember]
        public virtual decimal? HumanLoadLH { get; set; }
        /// <summary>
        /// Maps a HeatType to the per-person sensible or latent human load. Any HeatType other than
        /// 顕熱 and 潜熱 gives null, as does an unset field.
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
        /// <summary>
        /// その他の負荷OA機器負荷室ID
        /// </summary>
        [DataMember]
        public virtual int OtherLoadRoomID { get; set; }
        /// <summary>
        /// 消費電力W
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadOAPowerConsumption { get; set; }
        /// <summary>
        /// 負荷率
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadOALoadRate { get; set; }
        /// <summary>
        /// 動力負荷 消費電力W
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadLargePowerConsumption { get; set; }
        /// <summary>
        /// 動力負荷 負荷率
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadLargeLoadRate { get; set; }
        /// <summary>
        /// その他負荷　顕熱 W
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadSH { get; set; }
        /// <summary>
        /// その他負荷　潜熱 W
        /// </summary>
        [DataMember]
        public virtual decimal? OtherLoadLH { get; set; }
        /// <summary>
        /// Same mapping as HumanLoad, but over the room's other-load sensible and latent watts;
        /// unlisted HeatType values return null.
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
        /// <summary>
        /// すきま風負荷 サッシ：計算区分
        /// </summary>
        [DataMember]
        public virtual SashDraftCalcType DraftLoadSashCalcCategory { get; set; }
        /// <summary>
        /// すきま風負荷 サッシ：方向
        /// </summary>
        [DataMember]
        public virtual SashDraftDirectionType DraftLoadSashDirection { get; set; }
        /// <summary>
        /// すきま風負荷 サッシ：夏季
        /// ｍ/s
        /// </summary>
        [DataMember]
        public virtual WindSpeedType DraftLoadSashSummerWindSpeed { get; set; }
        /// <summary>
        /// すきま風負荷 サッシ：冬季
        /// m/s
        /// </summary>
        [DataMember]
        public virtual WindSpeedType DraftLoadSashWinterWindSpeed { get; set; }
        /// <summary>
        /// ｍ/s
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public WindSpeedType DraftLoadSashWindSpeed(SeasonType season)
        {
            // Wind speed is a WindSpeedType value, not a number, so unlike the decimal readers
            // this one cannot return null. Any non-summer season gets the winter setting.
            if (season == SeasonType.Summer)
            {
                return DraftLoadSashSummerWindSpeed;
            }
            return DraftLoadSashWinterWindSpeed;
        }
        /// <summary>
        /// すきま風負荷 ドア：夏季換気回数(回/ｈ)
        /// </summary>
        [DataMember]
        public virtual decimal? DraftLoadDoorSummerVentilationCount { get; set; }
        /// <summary>
        /// すきま風負荷 ドア：冬季換気回数(回/ｈ)
        /// </summary>
        [DataMember]
        public virtual decimal? DraftLoadDoorWinterVentilationCount { get; set; }

        /// <summary>
        /// Picks the door infiltration air-change rate per hour for the season, using the winter
        /// value for any non-summer season.
        /// </summary>
        public decimal? DraftLoadDoorVentilationCount(SeasonType season)
        {
            if (season == SeasonType.Summer)
            {
                return DraftLoadDoorSummerVentilationCount;
            }
            return DraftLoadDoorWinterVentilationCount;
        }
        /// <summary>
        /// すきま風負荷 ドア：夏季風量(m3/h)
        /// </summary>
        [DataMember]
        public virtual decimal? DraftLoadDoorSummerAirVolume { get; set; }
        /// <summary>
        /// すきま風負荷 ドア：冬季風量(m3/h)
        /// </summary>
        [DataMember]
        public virtual decimal? DraftLoadDoorWinterAirVolume { get; set; }
        /// <summary>
        /// Returns the door infiltration air volume in m3/h for the season. It is stored
        /// independently of the ventilation count above, and nothing here keeps the two consistent.
        /// </summary>
        public decimal? DraftLoadDoorAirVolume(SeasonType season)
        {
            if (season == SeasonType.Summer)
            {
                return DraftLoadDoorSummerAirVolume;
            }
            return DraftLoadDoorWinterAirVolume;
        }
        /// <summary>
        /// 外気負荷　在室密度より OA 量(m3/h)
        /// </summary>
        [DataMember]
        public virtual decimal? OutdoorAirPerPpeople { get; set; }
        /// <summary>
        /// 外気負荷　室面積より OA 量(m3/h)
        /// </summary>
        [DataMember]
        public virtual decimal? OutdoorAirPerRoom { get; set; }
        /// <summary>
        /// 外気負荷　条件 1
        /// </summary>
        [DataMember]
        public virtual bool OutdoorAirIsCalc { get; set; }
        /// <summary>
        /// 外気負荷　条件 2：夏季取入外気比
        /// </summary>
        [DataMember]
        public virtual decimal? OutdoorAirSummerRate { get; set; }
        /// <summary>
        /// 外気負荷　② [外気負荷]条件 2：冬季取入外気比
        /// </summary>
        [DataMember]
        public virtual decimal? OutdoorAirWinterRate { get; set; }
        /// <summary>
        /// 外気負荷　条件 2
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? OutdoorAirRate(SeasonType season)
        {
            // Returns the outdoor-air intake ratio for the season. OutdoorAirIsCalc is not
            // consulted here, so the ratio is returned whatever condition 1 holds.
            if (season == SeasonType.Summer)
            {
                return OutdoorAirSummerRate;
            }
            return OutdoorAirWinterRate;
        }

        /// <summary>
        /// 外気負荷　③ 加湿量
        /// </summary>
        [DataMember]
        public virtual decimal? Humidification { get; set; }
        /// <summary>
        /// 空調計算室タイプ 空調計算室／非空調計算室
        /// </summary>
        [DataMember]
        public virtual AirconCalcType AirconCalcType { get; set; }

        /// <summary>
        /// 床置き空調機などの場合に、室の負荷を天井裏で空調機に送り込む際の、温度上昇（温度補正係数）により負荷が減る為の、補正率を設定する項目です。
        /// </summary>
        [DataMember]
        public virtual CeilingTempCorrectionConditionType CeilingTempCorrectionCondition { get; set; }
        /// <summary>
        /// 直接入力に入っている数値
        /// </summary>
        [DataMember]
        public virtual decimal? CeilingTempCorrectionCoefDirectInput { get; set; }
        /// <summary>
        /// 温度補正係数（charは検索で取得した温度補正係数を入力）
        /// </summary>
        [DataMember]
        public virtual decimal? CeilingTempCorrectionCoefSearch { get; set; }
        /// <summary>
        /// 負荷集計余裕率（charは検索で取得した負荷集計余裕率を入れます））
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefSummarMargin { get; set; }
        /// <summary>
        /// 負荷集計余裕率（charは検索で取得した負荷集計余裕率を入れます））
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefWinterMargin { get; set; }
        /// <summary>
        /// 設定して取得する
        /// </summary>
        /// <param name="aircon"></param>
        /// <returns></returns>
        public decimal? SHLoadCorrectionCoefMargin(AirconType aircon)
        {
            // Selected by AirconType rather than SeasonType: only AirconType.Summer reads the
            // summer margin, and every other value reads the winter one.
            if (aircon == AirconType.Summer)
            {
                return this.SHLoadCorrectionCoefSummarMargin;
            }
            return this.SHLoadCorrectionCoefWinterMargin;
        }
        /// <summary>
        /// 負荷集計間欠補正係数
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefSummarIntermittent { get; set; }
        /// <summary>
        /// 負荷集計間欠補正係数
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefWinterIntermittent { get; set; }
        /// <summary>
        /// 設定して取得する
        /// </summary>
        /// <param name="aircon"></param>
        /// <returns></returns>
        public decimal? SHLoadCorrectionCoefIntermittent(AirconType aircon)
        {
            // Same AirconType rule as the margin reader, applied to the intermittent-operation
            // correction coefficients.
            if (aircon == AirconType.Summer)
            {
                return this.SHLoadCorrectionCoefSummarIntermittent;
            }
            return this.SHLoadCorrectionCoefWinterIntermittent;
        }
        /// <summary>
        /// 暖冷房除去係数
        /// </summary>
        [DataMember]
        public virtual decimal? SHLoadCorrectionCoefSummerFun { get; set; }
        /// <summary>
        /// Comma-separated coefficients indexed by direction. Field k belongs to the DirectionTypes
        /// member whose value is k plus the smallest enum value, and an empty field means no
        /// coefficient. DirectionCoef splits and parses this string on every call.
        /// </summary>
        [DataMember]
        public virtual string DirectionCoefCsv { get; set; }
        /// <summary>
        /// 方位ごとの係数を取得
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public decimal? DirectionCoef(DirectionTypes direction)
        {
            // 自動設定以外の数値の最若番を取得
            string[] sArray = DirectionCoefCsv.Split(',');
            // Enum.GetValues returns members sorted by their binary value, so taking the first one
            // and breaking leaves num as the smallest DirectionTypes value. That value is the
            // offset mapping directions to CSV positions.
            int num = 0;
            foreach (int deci in Enum.GetValues(typeof(DirectionTypes)))
            {
                num = deci;
                break;
            }
            // NOTE: 方位（DirectionTypes)で値だけ取得
            var item = sArray[(int)direction - num];
            // An empty field, such as the middle one in "0.9,,1.1", means the direction has no
            // coefficient and yields null instead of a parse error. A null DirectionCoefCsv throws
            // at Split, and a string with too few fields throws IndexOutOfRangeException on the
            // indexing line above.
            if (item == "")
            {
                return null;
            }
            // The field is parsed with the current culture. Example: with a smallest direction
            // value of 1 and a direction value of 3, the index is 2, so "1.0,0.9,1.1" yields 1.1.
            // A non-numeric field throws FormatException.
            return decimal.Parse(sArray[(int)direction - num]);
        }
        /// <summary>
        /// 9時における方位別ブラインド有無
        /// </summary>
        [DataMember]
        public virtual BlindOpenType BlindAt9OpenCloseType { get; set; }
        /// <summary>
        /// 9時以外における方位別ブラインド有無
        /// </summary>
        [DataMember]
        public virtual BlindOpenType BlindOtherAt9OpenCloseType { get; set; }
        /// <summary>
        /// ブラインドの日射遮蔽係数
        /// </summary>
        [DataMember]
        public virtual decimal? BlindSolarHeatValue { get; set; }
        /// <summary>
        /// 冬期の内部発熱を考慮するかどうか
        /// </summary>
        [DataMember(Order = 10)]
        public virtual bool WinterInnerIsCalc { get; set; }
        /// <summary>
        /// 冬季の内部発熱照明負荷
        /// </summary>
        [DataMember(Order = 11)]
        public virtual decimal? WinterInnerLightingLoadRate { get; set; }
        /// <summary>
        /// 冬季の内部発熱人体負荷
        /// </summary>
        [DataMember(Order = 12)]
        public virtual decimal? WinterInnerHumanLoadRate { get; set; }
        /// <summary>
        /// 冬季の内部発熱機器
        /// </summary>
        [DataMember(Order = 13)]
        public virtual decimal? WinterInnerOtherLoadAppliance { get; set; }
        /// <summary>
        /// 冬季の内部発熱その他
        /// </summary>
        [DataMember(Order = 14)]
        public virtual decimal? WinterInnerOtherLoadOther { get; set; }
        /// <summary>
        /// Returns the winter internal-gain setting for the given load kind. InnerLoadType values
        /// other than the four listed return null, and WinterInnerIsCalc is not checked here.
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
        /// <summary>
        /// 夏季の内部発熱（値)
        /// マイナスのときの処理
        /// </summary>
        [DataMember]
        public virtual LoadValueMinusType MinusTypeSummer { get; set; }
        /// <summary>
        /// 冬季の内部発熱（値)
        /// マイナスのときの処理
        /// </summary>
        [DataMember]
        public virtual LoadValueMinusType MinusTypeWinter { get; set; }
        /// <summary>
        /// Returns MinusTypeSummer for AirconType.Summer and MinusTypeWinter for any other value;
        /// MinusFilter reads it.
        /// </summary>
        public LoadValueMinusType MinusType(AirconType aircon)
        {
            if (aircon == AirconType.Summer)
            {
                return MinusTypeSummer;
            }
            return MinusTypeWinter;
        }
        /// <summary>
        /// Clamps a negative load to zero only when the setting for this aircon type is 使用しない. For
        /// example, -120 becomes 0 under that setting and stays -120 under any other, while zero
        /// and positive values always pass through unchanged.
        /// </summary>
        public decimal MinusFilter(AirconType aircon, decimal loadValue)
        {
            if (LoadValueMinusType.使用しない == (LoadValueMinusType)this.MinusType(aircon) && loadValue < 0)
            {
                return 0;
            }
            return loadValue;
        }
        /// <summary>
        /// 負荷集計グループID
        /// </summary>
        [DataMember]
        public virtual int ZoneID { get; set; }
        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public virtual string Note { get; set; }
        /// <summary>
        /// 室負荷集計を行う分類を示すプロパティです。
        /// </summary>
        [DataMember]
        public virtual RoomLoadTotalType RoomLoadTotalCategory { get; set; }
        /// <summary>
        /// Comma-separated integer values of the DirectionTypes members for which this room's load
        /// is totalled separately; OtherTotalDirection matches against these tokens.
        /// </summary>
        [DataMember]
        public virtual string OtherTotalDirections { get; set; }
        /// <summary>
        /// その他集計先で個別に負荷集計を行なっている室の、集計を行う方位を判断するプロパティです。
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public bool OtherTotalDirection(DirectionTypes? direction)
        {
            // A null direction, or any direction outside the sixteen listed cases, returns false
            // without touching OtherTotalDirections.
            switch (direction)
            {
                case DirectionTypes.東:
                case DirectionTypes.東東南:
                case DirectionTypes.東南１:
                case DirectionTypes.東南２:
                case DirectionTypes.南東２:
                case DirectionTypes.南東１:
                case DirectionTypes.南１:
                case DirectionTypes.南２:
                case DirectionTypes.南西２:
                case DirectionTypes.南西１:
                case DirectionTypes.西南１:
                case DirectionTypes.西南２:
                case DirectionTypes.西:
                case DirectionTypes.西北西:
                case DirectionTypes.北北西:
                case DirectionTypes.北:
                    // Tokens are compared as exact strings with the direction's integer value. For
                    // OtherTotalDirections "1,3,5", a direction of value 3 matches, but a token "
                    // 3" with a space would not. If OtherTotalDirections is null, Split throws
                    // NullReferenceException here.
                    if (Array.IndexOf(this.OtherTotalDirections.Split(','), ((int)direction).ToString()) >= 0)
                    {
                        return true;
                    }
                    return false;
            }
            return false;
        }
        #endregion
        #region 1
        /// <summary>
        /// Creates a fresh Room and passes it, together with this instance, to
        /// ReflectionUtility.OverrideDifferentValueProperty. That utility decides which properties
        /// reach the copy and whether referenced values end up shared.
        /// </summary>
        public Room Clone()
        {
            Room c = new Room();
            ReflectionUtility.OverrideDifferentValueProperty(this, c);
            return c;
        }
        #endregion
    }
}

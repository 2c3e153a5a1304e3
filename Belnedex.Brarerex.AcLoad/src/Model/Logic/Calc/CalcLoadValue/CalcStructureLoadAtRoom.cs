/*
 * Computes the heat load through one building element of a room for each time in
 * Constant.CalcTimes whose mode parent.IsAirConditioningCalc accepts, and returns it as a
 * StructureLoad. Calc first derives summer and winter KA (K times total area) from the structure
 * data. For each enabled time it then gets a temperature difference, an optional intermittent
 * factor and an optional direction coefficient, multiplies them in GetStructureLoad and passes the
 * result through room.MinusFilter. The temperature difference depends on element type: the
 * document room Dt, ETD plus a correction, an evaluated adjacent-room expression, or indoor minus
 * underground temperature. Sensible and total are set to the same value, so no latent part is
 * produced.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using AlriDex.Common;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue {
    /// <summary>
    /// 構造体からの負荷計算クラス
    /// </summary>
    public class CalcStructureLoadAtRoom {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        //-------------------------------------------------
        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="document">documents</param>
        /// <param name="room">room</param>
        /// <param name="roomStructure">roomStructure</param>
        public CalcStructureLoadAtRoom(AlmDocument document, Room room, RoomStructure roomStructure, LoadValuesAtRoomClass parent) {
            // The room supplies indoor conditions and correction coefficients, roomStructure
            // identifies the element, and parent decides which modes run.
            this.document = document;
            this.room = room;
            this.roomStructure = roomStructure;
            this.parent = parent;
        }
        #endregion

        private AlmDocument document;
        private Room room;
        private RoomStructure roomStructure;
        private LoadValuesAtRoomClass parent;

        //--------------------------------------------
        #region メソッド
        /// <summary>
        /// 計算を行います。
        /// </summary>
        /// <returns></returns>
        public StructureLoad Calc() {
            logger.Info(LogUtility.GetStartLog("roomID:{0} - roomStructureID:{1}", room.ID, roomStructure.ID));
            // 構造体負荷
            StructureLoad structureLoad = new StructureLoad(roomStructure.ViewOrder, roomStructure.StructureID, roomStructure.StructureType, roomStructure.Direction);
            // 構造体データ
            StructureInfo structureInfo = document.ReadStructure(roomStructure.StructureID);
            // KA is computed once per season and reused for every time of that season.
            structureLoad.SummerKA = GetKA(roomStructure, structureInfo, SeasonType.Summer);
            structureLoad.WinterKA = GetKA(roomStructure, structureInfo, SeasonType.Winter);
            
            foreach (CalcTimeInfo target in Constant.CalcTimes) {
                if (parent.IsAirConditioningCalc(target.Aircon)) {
                    decimal structureDt = GetStructureDt(roomStructure,
                                                         structureInfo,
                                                         target.Season,
                                                         target.Aircon,
                                                         target.TimeIndex);

                    // A null from either call means that factor is not applied in
                    // GetStructureLoad.
                    decimal? intermittent = GetIntermittent(roomStructure.StructureType,
                                                            roomStructure.Direction,
                                                            target.Season,
                                                            target.TimeIndex);
                    decimal? coef = GetDirectionCoef(roomStructure.StructureType,
                                                     roomStructure.Direction,
                                                     target.Season);
                    decimal calc = 0;
                    // The season of the time selects the KA, so every summer slot shares SummerKA.
                    if (target.Season == SeasonType.Summer) {
                        calc = GetStructureLoad(structureLoad.SummerKA, structureDt, intermittent, coef);
                    } else {
                        calc = GetStructureLoad(structureLoad.WinterKA, structureDt, intermittent, coef);
                    }
                    // Filtering uses the mode of this time, after rounding in GetStructureLoad.
                    calc = room.MinusFilter(target.Aircon, calc);
                    switch (target.CalcTime) {
                        // Only the first summer slot records the intermittent factor and only
                        // winter records the direction coefficient, matching the only cases in
                        // which those getters can return a value.
                        case CalcTimeType.Zero:
                            structureLoad.SummerDt.At09 = structureDt;
                            structureLoad.SummerAt09Intermittent = intermittent;
                            structureLoad.LoadValue.SummerSH.At09 = calc;
                            structureLoad.LoadValue.SummerTH.At09 = calc;
                            break;
                        case CalcTimeType.OneHourLater:
                            structureLoad.SummerDt.At12 = structureDt;
                            structureLoad.LoadValue.SummerSH.At12 = calc;
                            structureLoad.LoadValue.SummerTH.At12 = calc;
                            break;
                        case CalcTimeType.TwoHourLater:
                            structureLoad.SummerDt.At14 = structureDt;
                            structureLoad.LoadValue.SummerSH.At14 = calc;
                            structureLoad.LoadValue.SummerTH.At14 = calc;
                            break;
                        case CalcTimeType.ThreeHourLater:
                            structureLoad.SummerDt.At16 = structureDt;
                            structureLoad.LoadValue.SummerSH.At16 = calc;
                            structureLoad.LoadValue.SummerTH.At16 = calc;
                            break;
                        case CalcTimeType.Winter:
                            structureLoad.WinterDt = structureDt;
                            structureLoad.WinterDirectionCoef = coef;
                            structureLoad.LoadValue.WinterSH = calc;
                            structureLoad.LoadValue.WinterTH = calc;
                            break;
                    }
                }
            }
            logger.Info(LogUtility.GetEndLog("roomID:{0} - roomStructureID:{1}", room.ID, roomStructure.ID));
            return structureLoad;
        }

        /// <summary>
        /// KAを取得します。
        /// </summary>
        /// <param name="roomStructure">構造体</param>
        /// <param name="structureInfo">構造体データ</param>
        /// <param name="season">季節</param>
        /// <returns></returns>
        public decimal GetKA(RoomStructure roomStructure, StructureInfo structureInfo, SeasonType season) {
            // Rounded to two decimals away from zero. Example: K 2.35 × area 12.4 gives 29.14.
            decimal totalSurface = ConvertUtility.ToDecimal(roomStructure.Total);
            decimal k;
            if (season == SeasonType.Summer) {
                k = ConvertUtility.ToDecimal(structureInfo.SummerK);
            } else {
                k = ConvertUtility.ToDecimal(structureInfo.WinterK);
            }
            return Math.Round(k * totalSurface, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 構造体負荷を取得します。
        /// </summary>
        /// <param name="ka">KA値</param>
        /// <param name="structureDt">構造体温度差</param>
        /// <param name="intermittentRunRate">間歇（nullの場合は適用しない）</param>
        /// <param name="directionCoefs">方位係数（窓は無い）</param>
        /// <returns></returns>
        public decimal GetStructureLoad(decimal? ka, decimal? structureDt, decimal? intermittentRunRate, decimal? directionCoefs) {
            // OD5.9.4 構造体負荷（冷房、暖房）
            // =ROUND(G34*G35*$G$55*$P42*$G42,0)
            decimal structureLoad = 0;
            // Nullable inputs are converted with ConvertUtility.ToDecimal before multiplying.
            structureLoad = ConvertUtility.ToDecimal(ka) * ConvertUtility.ToDecimal(structureDt);
            // 間歇、方位係数はnullの場合使用不可
            if (intermittentRunRate != null) {
                structureLoad = structureLoad * intermittentRunRate.Value;
            }
            if (directionCoefs != null) {
                structureLoad = structureLoad * directionCoefs.Value;
            }
            // Rounded to a whole number away from zero only after all factors are applied.
            structureLoad = Math.Round(structureLoad, MidpointRounding.AwayFromZero);
            return structureLoad;
        }

        /// <summary>
        /// 構造体温度差を取得します。
        /// </summary>
        /// <param name="roomStructure"></param>
        /// <param name="structureInfo"></param>
        /// <param name="season"></param>
        /// <param name="timeIndex">時刻はindexで指定する</param>
        /// <returns></returns>
        public decimal GetStructureDt(RoomStructure roomStructure, StructureInfo structureInfo, SeasonType season, AirconType aircon, int timeIndex) {
            // Element types not handled in the switch keep a difference of 0.
            decimal structureDt = 0;
            // OD5.9.4 住体温度差校正式
            // =IF($G42 = 1,室内_地上_住体温度差($D$50,O42),
            //IF($G42 = 2,室内_半地下_住体温度差($D$50,$G42,O42),
            //IF($G42 = 3,室内_半地下_住体温度差($D$50,$G42,O42),
            //IF($G42 = 4,室内_半地下_住体温度差($D$50,$G42,O42),
            //IF($G42 = 5,非空調隣室_冷暖房(O42,$D$50,$F$52,ON ),AC42),
            //IF($G42 = 6,非空調隣室_冷暖房(O42,$D$50,$F$52,ON ),AC42),
            //IF($G42 = 7,室内_地中_住体温度差($D$50,$I42,$G$56,$D$43-室内_地中土壌温度($I42,$G$56)),
            //IF($G42 = 8,室内_地中_住体温度差($D$50,$I42,$G$56,$D$43-室内_地中土壌温度($I42,$G$56)),0))))))))
            switch (roomStructure.StructureType) {
                // OD5.4 屋根
                case ComponentTypes.Roof:
                    // OD5.9.6 屋根仕様フラグ 0 通常
                    // OD5.9.7 天井裏仕様フラグ 5 RTS
                    structureDt = document.GetRoomDt(room, season, timeIndex);
                    break;
                // OD5.5 屋外に接する九外壁
                case ComponentTypes.OutdoorWall:
                // Outdoor walls, windows and up/down doors share one rule.
                case ComponentTypes.WindowEtc:
                case ComponentTypes.UpDownDoor:
                    // In summer, the ETD for the wall type, direction and time is added to 26
                    // minus the indoor DB. Example: ETD 10 and indoor 24 give 12. Winter falls
                    // back to the room Dt.
                    if (season == SeasonType.Summer) {
                        // OD5.9.1 ETD値
                        structureDt = document.GetETDValue(season, structureInfo.ETDWallType, roomStructure.Direction, timeIndex);
                        // OQ5.2.1 外壁等校正有り時刻
                        structureDt += 26 - ConvertUtility.ToDecimal(room.IndoorConditionDB(season));
                    } else {
                        // OD5.9.1 RTS値
                        // OD5.9.7 天井裏仕様フラグ 5 RTS
                        structureDt = document.GetRoomDt(room, season, timeIndex);
                    }
                    
                    break;
                // OD5.6 屋外に接さない九外壁
                case ComponentTypes.NonConditionOfAdjacentRoom:
                case ComponentTypes.InnerWall:
                    // When no adjacent-room entry matches NonAirconNextRoomID, the difference
                    // stays 0.
                    var nonAirconNextRoom = document.ReadNonAirconNextRoomTemp(roomStructure.NonAirconNextRoomID);
                    if(nonAirconNextRoom != null)
                    {
                        // 式をセットする
                        var calcClass = new ExpressionCalcClass();
                        // Variables are set before the expression, so the evaluator can use the
                        // outdoor DB for the time and the indoor DB for the season; a null
                        // temperature becomes 0.
                        calcClass.ClearVariable();
                        // 外気温度を取得
                        calcClass.AddVariable(Constant.OuterTempVariable, document.ReadOutdoorConditionByTime(season, timeIndex).DB.GetValueOrDefault(0));
                        // 室内温度を取得   
                        calcClass.AddVariable(Constant.InnerTempVariable, room.IndoorConditionDB(season).GetValueOrDefault(0));

                        calcClass.Expression = nonAirconNextRoom.Expression(season);
                        // Any evaluation error gives 0; a success is rounded to one decimal away
                        // from zero.
                        if (calcClass.CalcError == CalcErrorCode.NONE) {
                            structureDt = ConvertUtility.ToDecimal(calcClass.Value);
                            structureDt = Math.Round(structureDt, 1, MidpointRounding.AwayFromZero);
                        }
                        else {
                            structureDt = 0;
                        }
                        calcClass.ClearVariable();
                    }
                    break;
                // 7	BUJ	接地土床外周幅5m未満
                // 8	BTJ	接地土床外周幅5m以上
                case ComponentTypes.GroundFloorPeripheralWidthBelow5m:
                case ComponentTypes.GroundFloorPeripheralWidthOver5m:
                    // Ground floors add load only in heating: indoor DB minus the underground
                    // temperature at the element's depth. Example: 20 − 15 gives 5.
                    if (aircon == AirconType.Heating) {
                        // 地中土壌温度を取得する
                        structureDt = ConvertUtility.ToDecimal(room.IndoorConditionDB(season));
                        structureDt -= ConvertUtility.ToDecimal(document.UndergroundTemp.Value(roomStructure.UndergroundDepth));
                    } else {
                        // 冷房の場合は0
                        structureDt = 0;
                    }
                    break;
            }
            return structureDt;
        }

        /// <summary>
        /// 間歇を取得します。
        /// </summary>
        /// <param name="structureType">構造体種別</param>
        /// <param name="direction">方位</param>
        /// <param name="season">季節</param>
        /// <param name="timeIndex">時刻index</param>
        /// <returns></returns>
        public decimal? GetIntermittent(ComponentTypes structureType, DirectionTypes direction, SeasonType season, int timeIndex) {
            // Returns a value only for summer at time index 0, for types from Roof to UpDownDoor
            // in enum order, and for directions other than Illegal. Roofs always get the room's
            // cooling intermittent coefficient. Walls and windows get it only when the sun-angle
            // profile value for that direction and time is non-null.
            decimal? intermittent = null;
            if (season == SeasonType.Summer && timeIndex == 0) { // 夏且つ、09時のとき
                if (structureType >= ComponentTypes.Roof && structureType <= ComponentTypes.UpDownDoor) { // OD5.4 屋根 OD5.5 屋外接する外壁 OD5.6 窓
                    if (direction != DirectionTypes.Illegal) { // OD5.4 屋外面か
                        if (direction == DirectionTypes.Roof) { // 屋根
                            // 補正値の設定から間歇ありの場合てーてー(屋根のみいける)
                            intermittent = room.SHLoadCorrectionCoefIntermittent(AirconType.Cooling);
                        } else { 
                            // 壁面・窓
                            if (document.GetSunLooksAngleValue(season, direction, ApparentSunAngleType.Profile, timeIndex) != null) {
                                // 方位が正かい時のみてーてー
                                intermittent = room.SHLoadCorrectionCoefIntermittent(AirconType.Cooling);
                            }
                        }
                    }
                }
            }
            return intermittent;
        }

        /// <summary>
        /// 方位係数を取得します。
        /// </summary>
        /// <param name="structureType">構造体</param>
        /// <param name="direction">構造体</param>
        /// <param name="season">季節</param>
        /// <returns></returns>
        public decimal? GetDirectionCoef(ComponentTypes structureType, DirectionTypes direction, SeasonType season) {
            decimal? directionCoefs = null;
            // Applies only in winter and only to the same Roof-to-UpDownDoor range; any other case
            // returns null, so no coefficient is applied.
            if (season == SeasonType.Winter && structureType >= ComponentTypes.Roof && structureType <= ComponentTypes.UpDownDoor) {
                directionCoefs = room.DirectionCoef(direction);
            }
            return directionCoefs;
        }


        #endregion
    }
}

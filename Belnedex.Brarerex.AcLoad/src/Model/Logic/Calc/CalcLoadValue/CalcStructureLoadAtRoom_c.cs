/*
 * Computes the steady-state envelope heat loads of one room and writes them into that room's
 * RoomLoad and into a running total supplied by the caller. Calc walks the room's enabled
 * structures in ViewOrder and builds a conduction load for each one, from K·A times a temperature
 * difference. For windows it also builds a transmitted-solar glass load and a sash draft load.
 * Each per-time calculation walks Constant.CalcTimes and skips any entry the parent
 * LoadValuesAtRoomClass does not calculate, so the slots for those times are left unassigned.
 * Temperatures, solar values and coefficients come from the AlmDocument and the Room given to the
 * constructor, and the parent performs every addition into the totals.
 */
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 定常の熱負荷を計算する
    /// </summary>
    public class CalcStructureLoadAtRoom_c
    {
        /// <summary>
        /// 対象の図面
        /// </summary>
        private AlmDocument document;
        /// <summary>
        /// 部屋
        /// </summary>
        private Room room;
        /// <summary>
        /// 負荷計算
        /// </summary>
        private RoomLoad roomLoad;
        /// <summary>
        /// 負荷計算
        /// </summary>
        private LoadValue sumLoad;
        /// <summary>
        /// 室の負荷を計算するクラス
        /// </summary>
        private LoadValuesAtRoomClass parent;
        /// <summary>
        /// 温度取得条件
        /// </summary>
        private ETDRoomTempType etdRoomTempType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">AL図面</param>
        /// <param name="room">室</param>
        /// <param name="roomLoad">負荷計算</param>
        /// <param name="sumLoad">負荷計算（合計）</param>
        /// <param name="type">温度取得条件</param>
        /// <param name="parent">室の負荷を計算するクラス</param>
        public CalcStructureLoadAtRoom_c(AlmDocument document, Room room, RoomLoad roomLoad, LoadValue sumLoad, ETDRoomTempType type, LoadValuesAtRoomClass parent)
        {
            // Only stores its arguments. The document answers every lookup made during the
            // calculation: room Dt and Dx, ETD, glass IG, SG, sun angle, next-room temperature and
            // underground temperature.
            this.document = document;
            this.room = room;
            // roomLoad and sumLoad are owned by the caller and are changed in place by Calc;
            // nothing here resets them, so calling Calc twice appends and adds everything a second
            // time.
            this.roomLoad = roomLoad;
            this.sumLoad = sumLoad;
            this.parent = parent;
            // The type is read only in the summer branch for walls, slabs and roofs in
            // GetStructureDt, where it picks a 28 or 26 degree reference room temperature.
            etdRoomTempType = type;   // 外皮温度
        }

        /// <summary>
        /// 計算
        /// </summary>
        public void Calc()
        {
            // The start and end log lines bracket the whole room so that a failure in any
            // structure can be traced to the room's ID.
            logger.Info(AlriDex.Common.LogUtility.GetStartLog("roomID:{0}", room.ID));

            // Ordering by ViewOrder fixes the order in which loads are appended to the room's
            // lists; the totals do not depend on this order.
            foreach (RoomStructure roomStructure in room.RoomStructures.OrderBy(x => x.ViewOrder))
            {
                // Disabled structures contribute nothing: no list entry and no addition to any
                // total.
                if (roomStructure.IsEnabled)
                {
                    StructureLoad structureLoad = CalcStructureLoadAtRoom(roomStructure, etdRoomTempType);   // 外皮温度条件を入れる
                    roomLoad.LoadTotal.StructureLoad.Add(structureLoad);
                    // Each structure load is added twice, once into the caller's grand total and
                    // once into the room's structure subtotal; the parent does the addition.
                    parent.AddLoad(sumLoad, structureLoad.LoadValue);
                    parent.AddLoad(roomLoad.LoadTotal.StructureLoadTotal, structureLoad.LoadValue);

                    // Only windows get glass and draft loads, so the glass and draft lists hold
                    // entries for windows alone.
                    if (roomStructure.StructureType == ComponentTypes.Window)
                    {
                        GlassSurfaceLoad glassSurfaceLoad = CalcGlassSurfaceLoadAtRoom(roomStructure);
                        roomLoad.LoadTotal.GlassSurfaceLoad.Add(glassSurfaceLoad);
                        parent.AddLoad(sumLoad, glassSurfaceLoad.LoadValue);
                        parent.AddLoad(roomLoad.LoadTotal.GlassSurfaceLoadTotal, glassSurfaceLoad.LoadValue);

                        // The draft result is appended to the list but, unlike the other two
                        // loads, is not added to sumLoad or to any subtotal here. It is null when
                        // no calculation time qualifies, and it is appended as is.
                        DraftLoadRoomStructure draftLoad = CalcDraftLoadStructureAtRoom(roomStructure);
                        roomLoad.LoadTotal.DraftLoadRoomStructure.Add(draftLoad);
                    }
                }
            }

            logger.Info(AlriDex.Common.LogUtility.GetEndLog("roomID:{0}", room.ID));
        }

        /// <summary>
        /// 定常の熱負荷の計算
        /// </summary>
        /// <param name="roomStructure">室構成部材</param>
        /// <param name="type">温度取得条件</param>
        /// <returns>定常の熱負荷</returns>
        private StructureLoad CalcStructureLoadAtRoom(RoomStructure roomStructure, ETDRoomTempType type)
        {   // 外皮温度条件を入れる
            //定常の熱負荷
            StructureLoad structureLoad = new StructureLoad(roomStructure.ViewOrder, roomStructure.StructureID, roomStructure.StructureType, roomStructure.Direction);
            // K·A is computed once per season and reused for every time of that season in the loop
            // below.
            structureLoad.SummerKA = GetKA(roomStructure, roomStructure.Structure, SeasonType.Summer);
            structureLoad.WinterKA = GetKA(roomStructure, roomStructure.Structure, SeasonType.Winter);

            foreach (CalcTimeInfo calcTimeInfo in Constant.CalcTimes)
            {
                // Times the parent does not calculate are skipped entirely, so their Dt and load
                // slots keep whatever the new StructureLoad started with.
                if (parent.IsAirConditioningCalc(calcTimeInfo.Aircon))
                {
                    decimal structureDt = GetStructureDt(roomStructure, roomStructure.Structure, calcTimeInfo.Season, calcTimeInfo.Aircon, calcTimeInfo.TimeIndex, type);   // 外皮温度条件を入れる
                    // intermittent is non-null only for summer with timeIndex 0, and directionCoef
                    // only for winter; GetStructureLoad applies each factor only when it has a
                    // value.
                    decimal? intermittent = GetIntermittent(roomStructure.StructureType, roomStructure.Direction, calcTimeInfo.Season, calcTimeInfo.TimeIndex);
                    decimal? directionCoef = GetDirectionCoef(roomStructure.StructureType, roomStructure.Direction, calcTimeInfo.Season);

                    decimal load = 0;
                    if (calcTimeInfo.Season == SeasonType.Summer)
                    {
                        load = GetStructureLoad(structureLoad.SummerKA, structureDt, intermittent, directionCoef);
                    }
                    else
                    {
                        load = GetStructureLoad(structureLoad.WinterKA, structureDt, intermittent, directionCoef);
                    }

                    // The room's MinusFilter is applied per air-conditioning type after rounding,
                    // so the stored value may differ from the raw K·A·Dt product.
                    load = room.MinusFilter(calcTimeInfo.Aircon, load);

                    // Conduction has no latent part, so sensible (SH) and total (TH) receive the
                    // same value. The intermittent rate is recorded only in the At09 case and the
                    // direction coefficient only in the Winter case, which matches the only times
                    // when each can be non-null.
                    switch (calcTimeInfo.CalcTime)
                    {
                        case CalcTimeType.At09:
                            structureLoad.SummerDt.At09 = structureDt;
                            structureLoad.SummerAt09Intermittent = intermittent;
                            structureLoad.LoadValue.SummerSH.At09 = load;
                            structureLoad.LoadValue.SummerTH.At09 = load;
                            break;

                        case CalcTimeType.At12:
                            structureLoad.SummerDt.At12 = structureDt;
                            structureLoad.LoadValue.SummerSH.At12 = load;
                            structureLoad.LoadValue.SummerTH.At12 = load;
                            break;

                        case CalcTimeType.At14:
                            structureLoad.SummerDt.At14 = structureDt;
                            structureLoad.LoadValue.SummerSH.At14 = load;
                            structureLoad.LoadValue.SummerTH.At14 = load;
                            break;

                        case CalcTimeType.At16:
                            structureLoad.SummerDt.At16 = structureDt;
                            structureLoad.LoadValue.SummerSH.At16 = load;
                            structureLoad.LoadValue.SummerTH.At16 = load;
                            break;

                        case CalcTimeType.Winter:
                            structureLoad.WinterDt = structureDt;
                            structureLoad.WinterDirectionCoef = directionCoef;
                            structureLoad.LoadValue.WinterSH = load;
                            structureLoad.LoadValue.WinterTH = load;
                            break;
                    }
                }
            }

            return structureLoad;
        }

        /// <summary>
        /// K・Aを取得
        /// </summary>
        /// <param name="roomStructure">室構成部材</param>
        /// <param name="structureInfo">構成部材名</param>
        /// <param name="season">季節</param>
        /// <returns>K・A</returns>
        public decimal GetKA(RoomStructure roomStructure, StructureInfo structureInfo, SeasonType season)
        {
            // K times the structure's total (area) quantity gives K·A, rounded to two places away
            // from zero; for example, K 3.15 and total 10.1 give 31.815, which becomes 31.82.
            decimal total = AlriDex.Common.ConvertUtility.ToDecimal(roomStructure.Total);
            decimal k;
            if (season == SeasonType.Summer)
            {
                k = AlriDex.Common.ConvertUtility.ToDecimal(structureInfo.SummerK);
            }
            else
            {
                k = AlriDex.Common.ConvertUtility.ToDecimal(structureInfo.WinterK);
            }
            return Math.Round(k * total, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 定常の熱負荷を取得
        /// </summary>
        /// <param name="ka">KA</param>
        /// <param name="structureDt">構成部材の温度差</param>
        /// <param name="intermittentRunRate">間欠運転率</param>
        /// <param name="directionCoefs">方位係数</param>
        /// <returns>定常の熱負荷</returns>
        public decimal GetStructureLoad(decimal? ka, decimal? structureDt, decimal? intermittentRunRate, decimal? directionCoefs)
        {
            decimal structureLoad = 0;

            // The base load is K·A times Dt. Each optional factor then multiplies it, and only the
            // final product is rounded to a whole number, away from zero. For example, KA 31.82,
            // Dt 12 and intermittent 1.1 give 381.84, then 420.024, which becomes 420.
            structureLoad = AlriDex.Common.ConvertUtility.ToDecimal(ka) * AlriDex.Common.ConvertUtility.ToDecimal(structureDt);

            if (intermittentRunRate.HasValue)
            {
                structureLoad = structureLoad * intermittentRunRate.Value;
            }

            if (directionCoefs.HasValue)
            {
                structureLoad = structureLoad * directionCoefs.Value;
            }

            structureLoad = Math.Round(structureLoad, MidpointRounding.AwayFromZero);

            return structureLoad;
        }

        /// <summary>
        /// 構成部材の温度差を取得
        /// </summary>
        /// <param name="roomStructure">室構成部材</param>
        /// <param name="structureInfo">構成部材名</param>
        /// <param name="season">季節</param>
        /// <param name="aircon">空調種類</param>
        /// <param name="timeIndex">時刻</param>
        /// <param name="type">温度取得条件</param>
        /// <returns>構成部材の温度差</returns>
        public decimal GetStructureDt(RoomStructure roomStructure, StructureInfo structureInfo, SeasonType season, AirconType aircon, int timeIndex, ETDRoomTempType type)
        {   // 外皮温度条件を入れる
            // Any structure type without a case below, and any case that finds no data, returns a
            // Dt of 0, which makes its load 0.
            decimal structureDt = 0;

            switch (roomStructure.StructureType)
            {
                case ComponentTypes.Window:  //窓は計算簿図面値
                    // Windows use the room's design temperature difference from the document in
                    // both seasons; solar gain through the glass is handled separately by the
                    // glass load.
                    structureDt = document.GetRoomDt(room, season, timeIndex);
                    break;

                case ComponentTypes.Wall:
                case ComponentTypes.Slab:
                case ComponentTypes.Roof:
                    if (season == SeasonType.Summer)  //夏は相当外気温度差
                    {
                        // In summer, the ETD looked up for the wall type, direction and time is
                        // shifted from the reference room temperature to the room's actual indoor
                        // dry bulb. For example, ETD 10 with Max28 and an indoor DB of 26 gives 10
                        // + 28 − 26 = 12. With the 26 reference, an indoor DB of 28 and an ETD of
                        // 1, the result is −1, which is clamped to 0 so that no negative summer
                        // conduction results.
                        structureDt = document.GetETDValue(season, structureInfo.ETDWallType, roomStructure.Direction, timeIndex);
                        decimal roomTemp = 0;
                        if (type == ETDRoomTempType.Max28) { roomTemp = 28; }
                        else { roomTemp = 26; }
                        structureDt = structureDt + roomTemp - AlriDex.Common.ConvertUtility.ToDecimal(room.IndoorConditionDB(season));
                        structureDt = structureDt < 0 ? 0 : structureDt;
                    }
                    else
                    {
                        // The winter Dt for exterior walls, slabs and roofs is the room's design
                        // temperature difference, the same source that windows use.
                        structureDt = document.GetRoomDt(room, season, timeIndex);
                    }

                    break;

                case ComponentTypes.IntWall:
                case ComponentTypes.IntFloor:  //内壁・内床は計算簿図面値
                    // Interior walls and floors read the temperature of the adjoining room that is
                    // not air-conditioned. With no such record, Dt stays 0.
                    NonAirconNextRoomTemperature temperature = document.ReadNonAirconNextRoomTemp(roomStructure.NonAirconNextRoomID);
                    if (temperature != null)
                    {
                        decimal? temp = null;
                        // The season's expression is evaluated with the outdoor DB for this time
                        // and the room's indoor DB, each taken as 0 when null. A return code of 0
                        // means success, and the result is then rounded to one decimal; any other
                        // code gives a Dt of 0.
                        if (ExpressionCalcClass.GetResult(temperature.Expression(season), document.ReadOutdoorConditionByTime(season, timeIndex).DB ?? 0, room.IndoorConditionDB(season) ?? 0, out temp) == 0)
                        {
                            structureDt = AlriDex.Common.ConvertUtility.ToDecimal(temp);
                            structureDt = Math.Round(structureDt, 1, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            structureDt = 0;
                        }
                    }
                    break;

                case ComponentTypes.UnderFloor:
                case ComponentTypes.Foundation://地中壁・地中床は
                    // Underground walls and floors get a Dt only for ventilation-only calculation:
                    // the indoor DB minus the underground temperature at the structure's depth.
                    // For every other air-conditioning type their Dt stays 0.
                    if (aircon == AirconType.Ventilation)//換気のみの場合は室温から地中温度を引く
                    {
                        structureDt = AlriDex.Common.ConvertUtility.ToDecimal(room.IndoorConditionDB(season));
                        structureDt -= AlriDex.Common.ConvertUtility.ToDecimal(document.UndergroundTemp.Value(roomStructure.UndergroundDepth));
                    }
                    break;
            }

            return structureDt;
        }

        /// <summary>
        /// 構成部材の間欠空調率取得
        /// </summary>
        /// <param name="structureType">構成部材の種類</param>
        /// <param name="direction">方向</param>
        /// <param name="season">季節</param>
        /// <param name="timeIndex">時刻</param>
        /// <returns>間欠空調率</returns>
        public decimal? GetIntermittent(ComponentTypes structureType, DirectionTypes direction, SeasonType season, int timeIndex)
        {
            decimal? intermittent = null;

            // The intermittent-operation factor applies only to the first summer time slot, and
            // only to the exterior types listed below.
            if (season == SeasonType.Summer && timeIndex == 0)
            {
                switch (structureType)
                {
                    case ComponentTypes.Window:
                    case ComponentTypes.Wall:
                    case ComponentTypes.Slab:
                    case ComponentTypes.Roof:
                        //見かけの太陽方位角が取得できる方位、水平面、の場合に間欠運転率をかける
                        if (direction != DirectionTypes.None)
                        {
                            // A horizontal surface always takes the factor. Any other direction
                            // takes it only when the document has an apparent sun angle for it;
                            // the At09 angle is looked up whatever the timeIndex is. The
                            // coefficient always uses AirconType.Aircon, whatever the
                            // calculation's own air-conditioning type is.
                            if (direction == DirectionTypes.Holizontal)
                            {
                                intermittent = room.SHLoadCorrectionCoefIntermittent(AirconType.Aircon);
                            }
                            else if (document.GetSunLooksAngleValue(season, direction, ApparentSunAngleType.At09, timeIndex) != null)
                            {
                                intermittent = room.SHLoadCorrectionCoefIntermittent(AirconType.Aircon);
                            }
                        }
                        break;
                }
            }
            return intermittent;
        }

        /// <summary>
        /// 方位補正値
        /// </summary>
        /// <param name="structureType">構成部材の種類</param>
        /// <param name="direction">方向</param>
        /// <param name="season">季節</param>
        /// <returns>方位補正値</returns>
        public decimal? GetDirectionCoef(ComponentTypes structureType, DirectionTypes direction, SeasonType season)
        {
            decimal? directionCoef = null;
            // The direction correction is a winter-only factor for exterior structures; interior
            // and underground types return null and so are left unscaled.
            if (season == SeasonType.Winter)
            {
                switch (structureType)
                {
                    case ComponentTypes.Window:
                    case ComponentTypes.Wall:
                    case ComponentTypes.Slab:
                    case ComponentTypes.Roof:
                        directionCoef = room.DirectionCoef(direction);
                        break;
                }
            }
            return directionCoef;
        }

        /// <summary>
        /// ガラス面負荷の計算
        /// </summary>
        /// <param name="roomStructure">室構成部材</param>
        /// <returns>ガラス面負荷</returns>
        public GlassSurfaceLoad CalcGlassSurfaceLoadAtRoom(RoomStructure roomStructure)
        {
            // A value of 1 is used as the surrounding-solar correction wherever no per-window SG
            // applies. With sg equal to 1, GetGlassIG2 returns the directional IG unchanged.
            int glassGSSummerValue = 1;   // 副社長打合せで地物影GRは１（入射補正ガラス効果＝１）で固定とする
            GlassSurfaceLoad glassSurfaceLoad = new GlassSurfaceLoad(roomStructure.ViewOrder, roomStructure.StructureID, roomStructure.Direction);
            //窓の場合は透過日射取得負荷を計算する
            foreach (CalcTimeInfo calcTimeInfo in Constant.CalcTimes)
            {
                // Glass load is summer-only. Winter entries of CalcTimes are skipped, so the
                // switch below has no Winter case.
                if (calcTimeInfo.Season == SeasonType.Summer && parent.IsAirConditioningCalc(calcTimeInfo.Aircon))
                {
                    //規定のガラスの入射補正ガラス効果
                    decimal? ig = null;
                    decimal? igs = null;
                    // IG is the solar value for the structure's direction, and IGs is the value
                    // for DirectionTypes.None; both use GlassType.InvisibleBlind. GetGlassIG2
                    // blends the two.
                    GetGlassIGIGs(calcTimeInfo.Season, GlassType.InvisibleBlind, roomStructure.Direction, calcTimeInfo.TimeIndex, ref ig, ref igs);

                    //ブラインドの開閉状態
                    bool isBlindCloseState = IsBlindCloseState(roomStructure.Structure, calcTimeInfo.Season, calcTimeInfo.TimeIndex, ig);

                    decimal? sg = null;
                    switch (roomStructure.Direction)
                    {
                        case DirectionTypes.None:   // 方位が設定されていないと計算できないので注意
                            // With no direction, an sg of 0 reduces the effective IG to IGs alone.
                            sg = 0;
                            break;

                        case DirectionTypes.Holizontal:   // 天窓
                            sg = glassGSSummerValue;  // 屋根面での境界条件はないため地物影GRを使用
                            break;

                        default:
                            // A window with a window-roof record uses the SG the document computes
                            // for that record, direction and time. Without one, it falls back to
                            // 1.
                            if (document.ReadWindowRoof(roomStructure.WindowRoofID) != null)
                            {
                                sg = document.GetSG(roomStructure.WindowRoofID, roomStructure.Direction, calcTimeInfo.TimeIndex);
                            }
                            else
                            {
                                sg = glassGSSummerValue;
                            }
                            break;
                    }

                    //入射補正ガラス効果
                    decimal? igx = GetGlassIG2(ig, igs, sg);

                    //ブラインド遮蔽係数
                    decimal? sc = roomStructure.Structure.BlindSC(isBlindCloseState);

                    // The glass heat per unit area is rounded to a whole number first, and the
                    // product with the window's total is then rounded again, so the two roundings
                    // can shift the result by a unit compared with rounding once.
                    decimal qg = Math.Round(AlriDex.Common.ConvertUtility.ToDecimal(igx) * AlriDex.Common.ConvertUtility.ToDecimal(sc), MidpointRounding.AwayFromZero);
                    decimal loadValue = Math.Round(AlriDex.Common.ConvertUtility.ToDecimal(roomStructure.Total) * AlriDex.Common.ConvertUtility.ToDecimal(qg), MidpointRounding.AwayFromZero);

                    // Each time stores its inputs (IG, blind state, SG, SC, QG) beside the load so
                    // that every figure in the result can be traced. The load has no latent part,
                    // so SH and TH are equal.
                    switch (calcTimeInfo.CalcTime)
                    {
                        case CalcTimeType.At09:
                            glassSurfaceLoad.SummerGlassSurfaceSolarHeat.At09 = ig;
                            glassSurfaceLoad.SummerIsBlindClose.IsAt09 = isBlindCloseState;
                            glassSurfaceLoad.SummerSG.At09 = sg;
                            glassSurfaceLoad.SummerSC.At09 = sc;
                            glassSurfaceLoad.SummerQG2n.At09 = qg;
                            glassSurfaceLoad.LoadValue.SummerSH.At09 = loadValue;
                            glassSurfaceLoad.LoadValue.SummerTH.At09 = loadValue;
                            break;

                        case CalcTimeType.At12:
                            glassSurfaceLoad.SummerGlassSurfaceSolarHeat.At12 = ig;
                            glassSurfaceLoad.SummerIsBlindClose.IsAt12 = isBlindCloseState;
                            glassSurfaceLoad.SummerSG.At12 = sg;
                            glassSurfaceLoad.SummerSC.At12 = sc;
                            glassSurfaceLoad.SummerQG2n.At12 = qg;
                            glassSurfaceLoad.LoadValue.SummerSH.At12 = loadValue;
                            glassSurfaceLoad.LoadValue.SummerTH.At12 = loadValue;
                            break;

                        case CalcTimeType.At14:
                            glassSurfaceLoad.SummerGlassSurfaceSolarHeat.At14 = ig;
                            glassSurfaceLoad.SummerIsBlindClose.IsAt14 = isBlindCloseState;
                            glassSurfaceLoad.SummerSG.At14 = sg;
                            glassSurfaceLoad.SummerSC.At14 = sc;
                            glassSurfaceLoad.SummerQG2n.At14 = qg;
                            glassSurfaceLoad.LoadValue.SummerSH.At14 = loadValue;
                            glassSurfaceLoad.LoadValue.SummerTH.At14 = loadValue;
                            break;

                        case CalcTimeType.At16:
                            glassSurfaceLoad.SummerGlassSurfaceSolarHeat.At16 = ig;
                            glassSurfaceLoad.SummerIsBlindClose.IsAt16 = isBlindCloseState;
                            glassSurfaceLoad.SummerSG.At16 = sg;
                            glassSurfaceLoad.SummerSC.At16 = sc;
                            glassSurfaceLoad.SummerQG2n.At16 = qg;
                            glassSurfaceLoad.LoadValue.SummerSH.At16 = loadValue;
                            glassSurfaceLoad.LoadValue.SummerTH.At16 = loadValue;
                            break;
                    }
                }
            }

            return glassSurfaceLoad;
        }

        /// <summary>
        /// ガラスの入射補正ガラス効果を取得
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="glass">ガラスの種類</param>
        /// <param name="direction">方位</param>
        /// <param name="timeIndex">時刻</param>
        /// <param name="refIG">入射補正ガラス効果</param>
        /// <param name="refIGs">入射補正ガラス効果(基準)</param>
        public void GetGlassIGIGs(SeasonType season, GlassType glass, DirectionTypes direction, int timeIndex, ref decimal? refIG, ref decimal? refIGs)
        {
            refIG = document.GetGlassIG(season, glass, direction, timeIndex);
            refIGs = document.GetGlassIG(season, glass, DirectionTypes.None, timeIndex);
        }

        /// <summary>
        /// ブラインドが閉まっているかどうか
        /// </summary>
        /// <param name="structureInfo">構成部材の情報</param>
        /// <param name="season">季節</param>
        /// <param name="timeIndex">時刻</param>
        /// <param name="ig">入射補正ガラス効果</param>
        /// <returns>True:閉まっている False:それ以外</returns>
        public bool IsBlindCloseState(StructureInfo structureInfo, SeasonType season, int timeIndex, decimal? ig)
        {

            bool result = false;
            // A structure with no blind never counts as closed, in any season.
            if (structureInfo.BlindType == BlindType.NonBlind)
            {
                result = false;
            }
            else if (season == SeasonType.Summer)
            {
                //開閉条件
                BlindOpenType type;
                // The first summer slot (timeIndex 0) uses the room's At9 open/close rule, and
                // every other summer slot uses the room's rule for the other times.
                if (timeIndex == 0)
                {
                    type = room.BlindAt9OpenCloseType;
                }
                else
                {
                    type = room.BlindOtherAt9OpenCloseType;
                }

                switch (type)
                {
                    case BlindOpenType.Close: result = true; break;
                    case BlindOpenType.Open: result = false; break;
                    case BlindOpenType.ControlByIG:
                        // Under ControlByIG the blind stays open while IG is at or below the
                        // room's threshold and closes above it. For example, with a threshold of
                        // 300, an IG of 300 leaves it open and an IG of 350 closes it.
                        if (AlriDex.Common.ConvertUtility.ToDecimal(ig) <= AlriDex.Common.ConvertUtility.ToDecimal(room.BlindSolarHeatValue))
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                        break;
                }
            }
            else
            {
                // Outside summer, any blind is treated as closed.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 入射補正ガラス効果計算
        /// </summary>
        /// <param name="ig">入射補正ガラス効果</param>
        /// <param name="igs">入射補正ガラス効果(基準)</param>
        /// <param name="sg">周辺日射量の補正</param>
        /// <returns>入射補正ガラス効果</returns>
        public decimal? GetGlassIG2(decimal? ig, decimal? igs, decimal? sg)
        {
            decimal? result;
            // For sg below 1, the effective IG is interpolated from IGs toward IG. For example, IG
            // 500, IGs 100 and sg 0.5 give (500 − 100) × 0.5 + 100 = 300, and sg 0 gives IGs
            // itself. An sg of 1 or more returns IG unchanged, with no extrapolation.
            if (AlriDex.Common.ConvertUtility.ToDecimal(sg) < 1)
            {
                result = ((AlriDex.Common.ConvertUtility.ToDecimal(ig) - AlriDex.Common.ConvertUtility.ToDecimal(igs)) * AlriDex.Common.ConvertUtility.ToDecimal(sg) + AlriDex.Common.ConvertUtility.ToDecimal(igs));
            }
            else
            {
                result = ig;
            }

            return result;
        }

        /// <summary>
        /// 開口部すきま風 サッシの計算
        /// </summary>
        /// <param name="roomStructure">室構成部材</param>
        /// <returns>開口部すきま風 サッシ</returns>
        public DraftLoadRoomStructure CalcDraftLoadStructureAtRoom(RoomStructure roomStructure)
        {
            // The result is created lazily on the first qualifying time. It stays null when the
            // room's sash draft setting is not SashType, when the structure is not a window, or
            // when no time passes the filters below.
            DraftLoadRoomStructure draftLoad = null;

            //開口部すきま風 サッシの設定があり、窓の場合に計算する
            if (room.DraftLoadSashCalcCategory == SashDraftCalcType.SashType && roomStructure.StructureType == ComponentTypes.Window)
            {
                foreach (CalcTimeInfo calcTimeInfo in Constant.CalcTimes)
                {
                    //計算区分でYを指定した場合は計算を行う
                    if (roomStructure.CalcCategory(calcTimeInfo.Season))
                    {
                        //空調計算区分が対象外の季節では計算しない
                        if (room.AirconCalcType != AirconCalcType.Central || calcTimeInfo.Season == SeasonType.Summer)
                        {
                            // Central rooms are calculated only in summer and PeripheralAreas
                            // rooms only in winter; other air-conditioning types pass both checks
                            // in either season.
                            if (room.AirconCalcType != AirconCalcType.PeripheralAreas || calcTimeInfo.Season == SeasonType.Winter)
                            {
                                if (draftLoad == null)
                                {
                                    draftLoad = new DraftLoadRoomStructure();
                                    draftLoad.RoomStructureID = roomStructure.ID;
                                    draftLoad.StructureID = roomStructure.StructureID;
                                    draftLoad.Direction = roomStructure.Direction;
                                }
                                //サブ関数で計算する
                                GetLoadValue(roomStructure, calcTimeInfo, draftLoad.LoadValue);
                            }
                        }
                    }
                }
            }

            return draftLoad;
        }

        /// <summary>
        /// 開口部すきま風 サッシ
        /// </summary>
        /// <param name="roomStructure">室構成部材</param>
        /// <param name="calcTimeInfo">計算条件</param>
        /// <param name="loadValue">返還先用</param>
        private void GetLoadValue(RoomStructure roomStructure, CalcTimeInfo calcTimeInfo, LoadValue loadValue)
        {
            //風量
            decimal qi = roomStructure.AirVolume(calcTimeInfo.Season).GetValueOrDefault();

            //室内温度差
            decimal roomDt = document.GetRoomDt(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);

            //室内絶対湿度差
            decimal roomDx = document.GetRoomDx(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);

            // SH and LH are produced together by GetDraftLoad, and TH is stored as their sum for
            // each time slot.
            decimal refSH = 0;
            decimal refLH = 0;

            //計算する
            GetDraftLoad(qi, roomDt, roomDx, calcTimeInfo.Season, ref refSH, ref refLH);

            //返還先に値を入れる
            switch (calcTimeInfo.CalcTime)
            {
                case CalcTimeType.At09:
                    loadValue.SummerSH.At09 = refSH;
                    loadValue.SummerLH.At09 = refLH;
                    loadValue.SummerTH.At09 = refSH + refLH;
                    break;

                case CalcTimeType.At12:
                    loadValue.SummerSH.At12 = refSH;
                    loadValue.SummerLH.At12 = refLH;
                    loadValue.SummerTH.At12 = refSH + refLH;
                    break;

                case CalcTimeType.At14:
                    loadValue.SummerSH.At14 = refSH;
                    loadValue.SummerLH.At14 = refLH;
                    loadValue.SummerTH.At14 = refSH + refLH;
                    break;

                case CalcTimeType.At16:
                    loadValue.SummerSH.At16 = refSH;
                    loadValue.SummerLH.At16 = refLH;
                    loadValue.SummerTH.At16 = refSH + refLH;
                    break;

                case CalcTimeType.Winter:
                    loadValue.WinterSH = refSH;
                    loadValue.WinterLH = refLH;
                    loadValue.WinterTH = refSH + refLH;
                    break;
            }
        }

        /// <summary>
        /// 開口部すきま風 サッシを計算する
        /// </summary>
        /// <param name="qi">風量</param>
        /// <param name="roomDt">室内乾球温度差</param>
        /// <param name="roomDx">室内絶対湿度差</param>
        /// <param name="season">季節</param>
        /// <param name="refSH">返還先 SH</param>
        /// <param name="refLH">返還先 LH</param>
        private void GetDraftLoad(decimal qi, decimal roomDt, decimal roomDx, SeasonType season, ref decimal refSH, ref decimal refLH)
        {
            // The sensible draft load is 0.33 × Dt × air volume and the latent load is 833 × Dx ×
            // air volume, each rounded to a whole number away from zero. For example, volume 50,
            // Dt 7 and Dx 0.005 give SH 115.5, which becomes 116, and LH 208.25, which becomes
            // 208. The season argument does not change the formula.
            decimal SH = 0.33m * roomDt * qi;
            decimal LH = 833 * roomDx * qi;

            SH = Math.Round(SH, MidpointRounding.AwayFromZero);
            LH = Math.Round(LH, MidpointRounding.AwayFromZero);

            refSH = SH;
            refLH = LH;
        }

        /// <summary>
        /// ロガー
        /// </summary>
        private static readonly log4net.ILog logger
            = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
    }
}

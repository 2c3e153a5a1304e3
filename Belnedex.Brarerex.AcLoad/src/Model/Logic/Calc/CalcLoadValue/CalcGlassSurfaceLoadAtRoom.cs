/*
 * Computes the summer glass surface heat load of one room structure. For each summer calc time
 * that the parent accepts for air conditioning, Calc gets IG for the structure's direction and IGs
 * for 天井, then picks SG by direction. It blends IG and IGs in GetGlassIG2, applies the blind SC
 * chosen through IsBlindCloseState, and scales the result by roomStructure.Total. QG2 and the load
 * are each rounded to whole numbers, half away from zero. Only sensible and total load are set,
 * and winter calc times write nothing.
 */
using AlriDex.Common;
using Belnedex.CommonEntity.Building;
using System;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// [2090]硝子からの表面熱負荷を算出する
    /// </summary>
    public class CalcGlassSurfaceLoadAtRoom
    {

        /// <summary> ロガー対象を表すインスタンス </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);


        /// <summary> アクティブドキュメント </summary>
        private Belnedex.Brarerex.AcLoad6.Model.AlmDocument document;

        /// <summary> 部屋情報 </summary>
        private Belnedex.Brarerex.AcLoad6.Model.Entity.Room room;

        /// <summary> 部位情報 </summary>
        private Belnedex.Brarerex.AcLoad6.Model.Entity.RoomStructure roomStructure;

        /// <summary> 親となる対象部屋算出クラス </summary>
        private LoadValuesAtRoomClass parent;


        /// <summary>
        /// クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="document">アクティブドキュメント</param>
        /// <param name="room">部屋情報</param>
        /// <param name="roomStructure">部位情報</param>
        /// <param name="parent">親となる対象部屋算出クラス</param>
        public CalcGlassSurfaceLoadAtRoom(Belnedex.Brarerex.AcLoad6.Model.AlmDocument document, Belnedex.Brarerex.AcLoad6.Model.Entity.Room room, Belnedex.Brarerex.AcLoad6.Model.Entity.RoomStructure roomStructure, LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.roomStructure = roomStructure;
            this.parent = parent;
        }


        #region 硝子からの表面熱負荷

        /// <summary>窓がなかった時のSG 規定値</summary>
        private const int WINDROOF_IS_NULL_VALUE = 1;

        /// <summary>
        /// 硝子からの表面熱負荷を算出する
        /// </summary>
        /// <returns></returns>
        public GlassSurfaceLoad Calc()
        {
            logger.Info(LogUtility.GetStartLog("roomID:{0} - roomStructureID:{1}", room.ID, roomStructure.ID));
            // The result is keyed by the structure's ViewOrder, StructureID and Direction.
            GlassSurfaceLoad _res = new GlassSurfaceLoad(roomStructure.ViewOrder, roomStructure.StructureID, roomStructure.Direction);

            // The blind settings (BlindType, BlindSC) come from this StructureInfo, which is read
            // once for all calc times.
            StructureInfo _structureInfo = document.ReadStructure(roomStructure.StructureID);

            // Calc times of other seasons, and summer times the parent does not air-condition,
            // leave their slots of _res untouched.
            foreach (var _calcTime in Constant.CalcTimes)
            {
                // 夏の時のみ
                if (_calcTime.Season == SeasonType.夏 && parent.IsAirConditioningCalc(_calcTime.Aircon))
                {
                    // QG2を算出する
                    decimal? _glassIG = null;
                    decimal? _glassIGs = null;
                    // The glass type is fixed to 通常硝子 here.
                    GetGlassIGIGs(_calcTime.Season, GlassType.通常硝子, roomStructure.Direction, _calcTime.TimeIndex, ref _glassIG, ref _glassIGs);
                    // The blind state depends on the IG just read, which is compared with the
                    // room's threshold for the auto open type.
                    bool _isBlindClose = this.IsBlindCloseState(_structureInfo, _calcTime.Season, _calcTime.TimeIndex, _glassIG);
                    decimal? _glassSG;
                    // 方位ごとにSGを決める
                    switch (roomStructure.Direction)
                    {
                        // 天井 gets SG 0, which makes GetGlassIG2 return IGs.
                        case DirectionTypes.天井:
                            _glassSG = 0m;
                            break;
                        // 床 uses the default SG of 1, so IG passes through unchanged.
                        case DirectionTypes.床:
                            _glassSG = WINDROOF_IS_NULL_VALUE;
                            break;
                        default:

                            // 窓・天窓情報がある場合のみSGを取得する
                            if (document.ReadWindowRoof(roomStructure.WindowRoofID) != null)
                            {
                                // SG comes from the window/roof entry for this direction and time
                                // index, and may be below, at or above 1.
                                _glassSG = document.GetSG(roomStructure.WindowRoofID, roomStructure.Direction, _calcTime.TimeIndex);
                            }
                            else
                            {
                                // With no window/roof entry, the default SG of 1 again keeps IG as
                                // it is.
                                _glassSG = WINDROOF_IS_NULL_VALUE;
                            }
                            break;
                    }
                    // IG2 blends IG and IGs by the chosen SG; see GetGlassIG2.
                    decimal? _glassIG2 = this.GetGlassIG2(_glassIG, _glassIGs, _glassSG);

                    // 日除けの種別を考慮する
                    decimal? _glassSC = _structureInfo.BlindSC(_isBlindClose);



                    // QG2 is IG2 × SC rounded to an integer, half away from zero: IG2 261 and SC
                    // 0.5 give 130.5, stored as 131.
                    decimal _qg2 = System.Math.Round(ConvertUtility.ToDecimal(_glassIG2) * ConvertUtility.ToDecimal(_glassSC), System.MidpointRounding.AwayFromZero);

                    // The load scales QG2 by the structure's Total and is rounded the same way:
                    // Total 3.2 with QG2 131 gives 419.2, stored as 419.
                    decimal _glassSH = System.Math.Round(ConvertUtility.ToDecimal(roomStructure.Total) * ConvertUtility.ToDecimal(_qg2), System.MidpointRounding.AwayFromZero);

                    switch (_calcTime.CalcTime)
                    {
                        case CalcTimeType.At09:
                            // This load has no latent part, so SummerTH equals SummerSH and
                            // SummerLH is not set.
                            _res.SummerGlassSurfaceSolarHeat.At09 = _glassIG;
                            _res.SummerIsBlindClose.IsAt09 = _isBlindClose;
                            _res.SummerSG.At09 = _glassSG;
                            _res.SummerSC.At09 = _glassSC;
                            _res.SummerQG2n.At09 = _qg2;
                            _res.LoadValue.SummerSH.At09 = _glassSH;
                            _res.LoadValue.SummerTH.At09 = _glassSH;

                            break;
                        case CalcTimeType.At12:
                            _res.SummerGlassSurfaceSolarHeat.At12 = _glassIG;
                            _res.SummerIsBlindClose.IsAt12 = _isBlindClose;
                            _res.SummerSG.At12 = _glassSG;
                            _res.SummerSC.At12 = _glassSC;
                            _res.SummerQG2n.At12 = _qg2;
                            _res.LoadValue.SummerSH.At12  = _glassSH;
                            _res.LoadValue.SummerTH.At12 = _glassSH;
                            break;
                        case CalcTimeType.At14:
                            _res.SummerGlassSurfaceSolarHeat.At14 = _glassIG;
                            _res.SummerIsBlindClose.IsAt14 = _isBlindClose;
                            _res.SummerSG.At14 = _glassSG;
                            _res.SummerSC.At14 = _glassSC;
                            _res.SummerQG2n.At14 = _qg2;
                            _res.LoadValue.SummerSH.At14 = _glassSH;
                            _res.LoadValue.SummerTH.At14 = _glassSH;
                            break;
                        case CalcTimeType.At16:
                            _res.SummerGlassSurfaceSolarHeat.At16 = _glassIG;
                            _res.SummerIsBlindClose.IsAt16 = _isBlindClose;
                            _res.SummerSG.At16 = _glassSG;
                            _res.SummerSC.At16 = _glassSC;
                            _res.SummerQG2n.At16 = _qg2;
                            _res.LoadValue.SummerSH.At16 = _glassSH;
                            _res.LoadValue.SummerTH.At16 = _glassSH;
                            break;
                    }
                }
            }
            logger.Info(LogUtility.GetEndLog("roomID:{0} - roomStructureID:{1}", room.ID, roomStructure.ID));
            return _res;
        }

        /// <summary>
        /// 指定方位の IG、IGs を取得する。
        /// </summary>
        /// <param name="season">季節タイプ</param>
        /// <param name="glass">硝子種別</param>
        /// <param name="direction">方位</param>
        /// <param name="timeIndex">インデックス</param>
        /// <param name="refIG">IG</param>
        /// <param name="refIGs">IGs</param>
        public void GetGlassIGIGs(SeasonType season, GlassType glass, DirectionTypes direction, int timeIndex, ref decimal? refIG, ref decimal? refIGs)
        {
            // IG is read for the given direction, and IGs always for 天井, with the same season,
            // glass type and time index.
            refIG = document.GetGlassIG(season, glass, direction, timeIndex);

            // IGsも取得する
            refIGs = document.GetGlassIG(season, glass, DirectionTypes.天井, timeIndex);
        }

        /// <summary>
        /// ブラインドを閉める状態か
        /// </summary>
        /// <param name="structureInfo">部位情報</param>
        /// <param name="season">季節タイプ</param>
        /// <param name="timeIndex">インデックス</param>
        /// <param name="ig">IG値</param>
        /// <returns></returns>
        public bool IsBlindCloseState(StructureInfo structureInfo, SeasonType season, int timeIndex, decimal? ig)
        {
            bool _res = false;
            // BlindType 無し returns false whatever the season.
            if (structureInfo.BlindType == BlindType.無し)
            {

                _res = false;
                return _res;
            }

            // In 夏, time index 0 uses BlindAt9OpenCloseType and every other index uses
            // BlindOtherAt9OpenCloseType. A BlindOpenType without a case leaves false, and any
            // season other than 夏 returns true.
            if (season == SeasonType.夏)
            {
                // 夏

                switch (timeIndex == 0 ? room.BlindAt9OpenCloseType : room.BlindOtherAt9OpenCloseType)
                {
                    case BlindOpenType.常時閉:
                        _res = true;
                        break;
                    case BlindOpenType.常時開:
                        _res = false;
                        break;
                    case BlindOpenType.日射で自働開閉:
                        // Auto mode closes only when IG exceeds BlindSolarHeatValue. With a
                        // threshold of 300, IG 300 keeps the blind open and IG 301 closes it.
                        if (ConvertUtility.ToDecimal(ig) <= ConvertUtility.ToDecimal(room.BlindSolarHeatValue))
                        {
                            _res = false;
                        }
                        else
                        {
                            _res = true;
                        }
                        break;

                }
            }
            else
            {
                // 冬
                _res = true;
            }
            return _res;
        }

        /// <summary>
        /// QG2を算出し、返却する
        /// </summary>
        /// <param name="ig">IG</param>
        /// <param name="igs">IGs</param>
        /// <param name="sg">SG</param>
        /// <returns></returns>
        public decimal? GetGlassIG2(decimal? ig, decimal? igs, decimal? sg)
        {
            // SG1以上はIGをそのまま返す
            if (ConvertUtility.ToDecimal(sg) < 1m)
            {
                // Below SG 1, the result moves from IGs toward IG: IG 500, IGs 100 and SG 0.4 give
                // (500 − 100) × 0.4 + 100 = 260, and SG 0 gives IGs.
                return (ConvertUtility.ToDecimal(ig) - ConvertUtility.ToDecimal(igs))
                    * ConvertUtility.ToDecimal(sg) + ConvertUtility.ToDecimal(igs);
            }
            else
            {
                // An SG of 1 or more returns IG unchanged, without scaling it up.
                return ig;
            }
        }

        #endregion

    }
}

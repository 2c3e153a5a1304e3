/*
 * Computes the draft load result for one room's sashes (ComponentTypes.建具 structures). Calc makes
 * two passes, each branching on loadTotalInfo.LoadTotal. The first reads sash area and wind volume
 * totals from the document for each SeasonType. The second calls GetLoadValue for each calc time
 * to add up sensible and latent loads. For the zone total types, both passes walk
 * Constant.LoadTotals and use only entries that carry a Direction and that parent.IsLoadZone
 * rejects, so areas, volumes and loads are gathered over the same directions. GetLoadValue only
 * adds to its ref arguments, and adds nothing when the room's DraftLoadSashCalcCategory is none,
 * so callers zero their accumulators first.
 */
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// [2090]建具等の隙間風負荷を算出する
    /// </summary>
    public class CalcDraftLoadSashAtRoom
    {

        /// <summary> ロガー対象を表すインスタンス </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);


        /// <summary> アクティブドキュメント </summary>
        private AlmDocument document;

        /// <summary> 部屋情報 </summary>
        private Room room;


        /// <summary> 部位情報 </summary>
        private List<RoomStructure> structures;


        /// <summary> 室負荷集計情報 </summary>
        private LoadTotalInfo loadTotalInfo;


        /// <summary> 親となる負荷値算出部屋単位クラス </summary>
        private LoadValuesAtRoomClass parent;


        /// <summary>
        /// クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="document">アクティブドキュメント</param>
        /// <param name="room">部屋情報</param>
        /// <param name="structures">部位情報</param>
        /// <param name="loadTotalInfo">室負荷集計情報</param>
        /// <param name="parent">親となる負荷値算出部屋単位クラス</param>
        public CalcDraftLoadSashAtRoom(AlmDocument document, Room room, List<RoomStructure> structures, LoadTotalInfo loadTotalInfo, LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.structures = structures;
            this.loadTotalInfo = loadTotalInfo;
            this.parent = parent;
        }

        #region 隙間風負荷の算出(建具)

        /// <summary>
        /// 隙間風負荷を算出する
        /// </summary>
        /// <returns></returns>
        public DraftLoadSash Calc()
        {

            // The first pass fills the area and volume totals for each SeasonType, and the second
            // fills the loads for each entry of Constant.CalcTimes. Both passes write into the
            // same _res, but to different members.
            logger.Info(LogUtility.GetStartLog("roomID:{0}", room.ID));
            // The result carries the requested LoadTotal. LoadValue gets a fresh instance here,
            // which the second pass fills slot by slot.
            DraftLoadSash _res = new DraftLoadSash(loadTotalInfo.LoadTotal);
            _res.LoadValue = new LoadValue();

            // Every SeasonType value is visited, but the storing switch below handles only 夏 and
            // 冬, so totals worked out for any other value are dropped.
            foreach (SeasonType _season in Enum.GetValues(typeof(SeasonType)))
            {

                #region 条件別の集計対象を取得

                // All six totals start at zero for each season. The 部屋 case therefore leaves them
                // all at zero, and the default case leaves the three def values at zero outside 夏.
                decimal _sas = 0;
                decimal _qlService = 0;
                decimal _qlReal = 0;
                decimal _defSas = 0;
                decimal _defVService = 0;
                decimal _defVTest = 0;


                switch (loadTotalInfo.LoadTotal)
                {
                    // Single room: a null direction takes every sash in structures, and the def
                    // values mirror the totals, so the SH and LH columns below hold the same
                    // number.
                    case LoadTotalType.主室:
                    case LoadTotalType.主室の周辺室を含む:
                        _sas = document.GetDraftSashSpaceTotal(structures, _season, null);
                        _qlService = document.GetDraftSashWindVolume(structures, _season, null, false);
                        _qlReal = document.GetDraftSashWindVolume(structures, _season, null, true);
                        _defSas = _sas;
                        _defVService = _qlService;
                        _defVTest = _qlReal;

                        break;
                    // For zone totals, the area and volume columns are rebuilt from the
                    // direction-bearing entries of Constant.LoadTotals rather than from
                    // loadTotalInfo itself.
                    case LoadTotalType.ゾーン負荷:
                    case LoadTotalType.ゾーン負荷の周辺室を含む:
                        //ゾーン取得用情報のみ採用し、再度取得する。
                        foreach (LoadTotalInfo loadTotal in Constant.LoadTotals.Values)
                        {
                            // Only entries with a direction that parent.IsLoadZone rejects are
                            // summed. For example, two such entries with area totals 1.2 and 0.8
                            // give _sas = 2.0.
                            LoadTotalInfo _loadTotal = loadTotal;
                            //ゾーン取得用情報（方位指定あり・ゾーン埋め込み可能)
                            //※ゾーン負荷ゾーン指定は対象外
                            if (_loadTotal.Direction.HasValue && !parent.IsLoadZone(_loadTotal))
                            {
                                _sas += document.GetDraftSashSpaceTotal(structures, _season, _loadTotal.Direction);
                                _qlService += document.GetDraftSashWindVolume(structures, _season, _loadTotal.Direction, false);
                                _qlReal += document.GetDraftSashWindVolume(structures, _season, _loadTotal.Direction, true);
                            }
                        }

                        // For 夏 the def values equal the zone sums, so SummerLH repeats SummerSH.
                        if (_season == SeasonType.夏)
                        {
                            //ゾーン合計集計時（夏）の場合
                            //基礎値としては各ゾーンの積み重ね
                            //個々時間ごとの残差計算
                            _defSas = _sas;
                            _defVService = _qlService;
                            _defVTest = _qlReal;
                        }
                        else
                        {
                            //ゾーンに含まれているの集計時（夏以外）の場合
                            //基礎値としては建具の方位による特性上ゾーンごと計算では、外気風量等が積み重ねた結果となる
                            _defSas = document.GetDraftSashSpaceTotal(structures, _season, null);
                            _defVService = document.GetDraftSashWindVolume(structures, _season, null, false);
                            _defVTest = document.GetDraftSashWindVolume(structures, _season, null, true);
                        }


                        break;
                    // 部屋 collects nothing here, and every total stays zero.
                    case LoadTotalType.部屋:
                        break;
                    default:
                        // Any other LoadTotal uses its own Direction. Its def values are set only
                        // for 夏, so the winter LH columns stay zero.
                        _sas = document.GetDraftSashSpaceTotal(structures, _season, loadTotalInfo.Direction);
                        _qlService = document.GetDraftSashWindVolume(structures, _season, loadTotalInfo.Direction, false);
                        _qlReal = document.GetDraftSashWindVolume(structures, _season, loadTotalInfo.Direction, true);
                        if (_season == SeasonType.夏)
                        {
                            _defSas = _sas;
                            _defVService = _qlService;
                            _defVTest = _qlReal;
                        }
                        break;

                }

                #endregion

                #region 結果に格納

                switch (_season)
                {
                    case SeasonType.夏:
                        // Summer totals do not depend on time here, so one value fills At09
                        // through At16, and TH is SH plus LH. With _sas = 2.5 and _defSas = 2.5,
                        // each SummerTH slot is 5.0.
                        _res.SashAreaTotal.SummerSH.At09 = _sas;
                        _res.SashAreaTotal.SummerSH.At12 = _sas;
                        _res.SashAreaTotal.SummerSH.At14 = _sas;
                        _res.SashAreaTotal.SummerSH.At16 = _sas;
                        _res.SashAreaTotal.SummerLH.At09 = _defSas;
                        _res.SashAreaTotal.SummerLH.At12 = _defSas;
                        _res.SashAreaTotal.SummerLH.At14 = _defSas;
                        _res.SashAreaTotal.SummerLH.At16 = _defSas;
                        _res.SashAreaTotal.SummerTH.At09 = _sas + _defSas;
                        _res.SashAreaTotal.SummerTH.At12 = _sas + _defSas;
                        _res.SashAreaTotal.SummerTH.At14 = _sas + _defSas;
                        _res.SashAreaTotal.SummerTH.At16 = _sas + _defSas;

                        _res.WindVolumeTotal.SummerSH.At09 = _qlService;
                        _res.WindVolumeTotal.SummerSH.At12 = _qlService;
                        _res.WindVolumeTotal.SummerSH.At14 = _qlService;
                        _res.WindVolumeTotal.SummerSH.At16 = _qlService;
                        _res.WindVolumeTotal.SummerLH.At09 = _defVService;
                        _res.WindVolumeTotal.SummerLH.At12 = _defVService;
                        _res.WindVolumeTotal.SummerLH.At14 = _defVService;
                        _res.WindVolumeTotal.SummerLH.At16 = _defVService;
                        _res.WindVolumeTotal.SummerTH.At09 = _qlService + _defVService;
                        _res.WindVolumeTotal.SummerTH.At12 = _qlService + _defVService;
                        _res.WindVolumeTotal.SummerTH.At14 = _qlService + _defVService;
                        _res.WindVolumeTotal.SummerTH.At16 = _qlService + _defVService;

                        _res.WindVolumeTotalReal.SummerSH.At09 = _qlReal;
                        _res.WindVolumeTotalReal.SummerSH.At12 = _qlReal;
                        _res.WindVolumeTotalReal.SummerSH.At14 = _qlReal;
                        _res.WindVolumeTotalReal.SummerSH.At16 = _qlReal;
                        _res.WindVolumeTotalReal.SummerLH.At09 = _defVTest;
                        _res.WindVolumeTotalReal.SummerLH.At12 = _defVTest;
                        _res.WindVolumeTotalReal.SummerLH.At14 = _defVTest;
                        _res.WindVolumeTotalReal.SummerLH.At16 = _defVTest;
                        _res.WindVolumeTotalReal.SummerTH.At09 = _qlReal + _defVTest;
                        _res.WindVolumeTotalReal.SummerTH.At12 = _qlReal + _defVTest;
                        _res.WindVolumeTotalReal.SummerTH.At14 = _qlReal + _defVTest;
                        _res.WindVolumeTotalReal.SummerTH.At16 = _qlReal + _defVTest;
                        break;
                    case SeasonType.冬:
                        // Winter keeps a single value per column, again with TH as SH plus LH.
                        _res.SashAreaTotal.WinterSH = _sas;
                        _res.SashAreaTotal.WinterLH = _defSas;
                        _res.SashAreaTotal.WinterTH = _sas + _defSas;
                        _res.WindVolumeTotal.WinterSH = _qlService;
                        _res.WindVolumeTotal.WinterLH = _defVService;
                        _res.WindVolumeTotal.WinterTH = _qlService + _defVService;
                        _res.WindVolumeTotalReal.WinterSH = _qlReal;
                        _res.WindVolumeTotalReal.WinterLH = _defVTest;
                        _res.WindVolumeTotalReal.WinterTH = _qlReal + _defVTest;
                        break;
                }

                #endregion
            }


            // Second pass: _sh and _lh restart at zero for each calc time, because GetLoadValue
            // only adds to them.
            foreach (var calcTime in Constant.CalcTimes)
            {

                #region 条件別の集計対象を取得

                decimal _sh = 0;
                decimal _lh = 0;


                switch (loadTotalInfo.LoadTotal)
                {
                    case LoadTotalType.主室:
                    case LoadTotalType.主室の周辺室を含む:
                        //単室
                        GetLoadValue(calcTime, HeatType.顕熱潜熱, null, ref _sh, ref _lh);
                        break;
                    case LoadTotalType.ゾーン負荷:
                    case LoadTotalType.ゾーン負荷の周辺室を含む:

                        //ゾーン取得用情報のみ採用し、再度取得する。
                        foreach (LoadTotalInfo _loadTotal in Constant.LoadTotals.Values)
                        {
                            //ゾーン取得用情報（方位指定あり・ゾーン埋め込み可能)
                            //※ゾーン負荷ゾーン指定は対象外
                            if (_loadTotal.Direction.HasValue && !parent.IsLoadZone(_loadTotal))
                            {
                                // In 夏, each qualifying direction adds both heats. In other
                                // seasons it adds only sensible heat, and winter latent heat is
                                // added once after the loop.
                                if (calcTime.Season == SeasonType.夏)
                                {
                                    //夏に関してはゾーン計算
                                    GetLoadValue(calcTime, HeatType.顕熱潜熱, _loadTotal.Direction, ref _sh, ref _lh);
                                }
                                else
                                {
                                    //夏以外はゾーン含む計算
                                    GetLoadValue(calcTime, HeatType.顕熱, _loadTotal.Direction, ref _sh, ref _lh);
                                }
                            }
                        }


                        //その他の解釈
                        switch (calcTime.Season)
                        {
                            case SeasonType.夏:
                                //夏はゾーンの集計のみ
                                break;
                            // Winter latent heat is read once with a null direction over all
                            // sashes, so it is not repeated per direction as the sensible part is.
                            case SeasonType.冬:
                                //冬は方位にかかわらない
                                GetLoadValue(calcTime, HeatType.潜熱, null, ref _sh, ref _lh);
                                break;
                        }


                        break;
                    case LoadTotalType.部屋:
                        break;
                    default:
                        // Outside 夏, only sensible heat is asked for, so _lh stays zero and TH
                        // equals SH.
                        if (calcTime.Season == SeasonType.夏)
                        {
                            GetLoadValue(calcTime, HeatType.顕熱潜熱, loadTotalInfo.Direction, ref _sh, ref _lh);
                        }
                        else
                        {
                            GetLoadValue(calcTime, HeatType.顕熱, loadTotalInfo.Direction, ref _sh, ref _lh);
                        }
                        break;

                }

                #endregion

                // Calc times At09 to At16 go to the summer slots, and 冬 goes to the winter ones.
                // Each case sets TH to SH plus LH, and a CalcTime with no case writes nothing.
                switch (calcTime.CalcTime)
                {
                    case CalcTimeType.At09:
                        _res.LoadValue.SummerSH.At09 = _sh;
                        _res.LoadValue.SummerLH.At09 = _lh;
                        _res.LoadValue.SummerTH.At09 = _sh + _lh;
                        break;
                    case CalcTimeType.At12:
                        _res.LoadValue.SummerSH.At12 = _sh;
                        _res.LoadValue.SummerLH.At12 = _lh;
                        _res.LoadValue.SummerTH.At12 = _sh + _lh;
                        break;
                    case CalcTimeType.At14:
                        _res.LoadValue.SummerSH.At14 = _sh;
                        _res.LoadValue.SummerLH.At14 = _lh;
                        _res.LoadValue.SummerTH.At14 = _sh + _lh;
                        break;
                    case CalcTimeType.At16:
                        _res.LoadValue.SummerSH.At16 = _sh;
                        _res.LoadValue.SummerLH.At16 = _lh;
                        _res.LoadValue.SummerTH.At16 = _sh + _lh;
                        break;
                    case CalcTimeType.冬:
                        _res.LoadValue.WinterSH = _sh;
                        _res.LoadValue.WinterLH = _lh;
                        _res.LoadValue.WinterTH = _sh + _lh;
                        break;

                }

            }




            logger.Info(LogUtility.GetEndLog("roomID:{0}", room.ID));
            // With 部屋, every column written above holds zero.
            return _res;
        }

        /// <summary>
        /// 負荷を取得する
        /// </summary>
        /// <param name="calcTimeInfo">時刻情報</param>
        /// <param name="heat">顕熱潜熱</param>
        /// <param name="direction">方位</param>
        /// <param name="refSH">顕熱</param>
        /// <param name="refLH">潜熱</param>
        public void GetLoadValue(CalcTimeInfo calcTimeInfo, HeatType heat, DirectionTypes? direction, ref decimal refSH, ref decimal refLH)
        {
            //noneの時は算出しない
            if (room.DraftLoadSashCalcCategory == SashDraftCalcType.none)
            {
                // Returning here leaves refSH and refLH unchanged, so the caller keeps what it
                // had, which is zero in Calc.
                return;
            }


            // Only 建具 structures whose CalcCategory is true for the season count. A null direction
            // lets every such sash through, while a set direction must match exactly.
            foreach (RoomStructure _structure in structures)
            {

                if (_structure.StructureType == ComponentTypes.建具
                 && _structure.CalcCategory(calcTimeInfo.Season)
                )
                {

                    //パラメータ整理
                    if (direction == null || _structure.Direction == direction.Value)
                    {


                        decimal _v = ConvertUtility.ToDecimal(_structure.AirVolume(calcTimeInfo.Season));
                        // When parent.IsAirConditioningCalc rejects the calc time's Aircon, this
                        // sash adds nothing.
                        if (parent.IsAirConditioningCalc(calcTimeInfo.Aircon))
                        {
                            // _dt and _dx are read for the room, season and time index. They are
                            // turned into sensible and latent loads with the sash's air volume,
                            // and each result passes through room.MinusFilter with the calc time's
                            // Aircon before it is added.
                            decimal _dt = document.GetRoomDt(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);
                            decimal _dx = document.GetRoomDx(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);
                            decimal _dtQ = HeatCalcClass.GetDraftLoadSH(_v, _dt, calcTimeInfo.Season);
                            decimal _dxQ = HeatCalcClass.GetDraftLoadLH(_v, _dx, calcTimeInfo.Season);


                            //隙間風負荷計算
                            if (heat == HeatType.顕熱潜熱 || heat == HeatType.顕熱)
                            {
                                //顕熱
                                refSH += ConvertUtility.ToDecimal(room.MinusFilter(calcTimeInfo.Aircon, _dtQ));
                            }
                            // 顕熱潜熱 feeds both accumulators, 顕熱 only refSH, and 潜熱 only refLH.
                            // Values add up across sashes, so filtered sensible loads of 120 and
                            // 80 from two matching sashes raise refSH from 0 to 200.
                            if (heat == HeatType.顕熱潜熱 || heat == HeatType.潜熱)
                            {
                                //潜熱
                                refLH += ConvertUtility.ToDecimal(room.MinusFilter(calcTimeInfo.Aircon, _dxQ));
                            }
                        }



                    }
                }
            }
        }


        #endregion

    }
}

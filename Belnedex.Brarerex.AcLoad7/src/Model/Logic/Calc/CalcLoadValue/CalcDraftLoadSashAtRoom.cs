/*
 * Builds the window-draft (すきま風) result for one room under one load-total category. Calc first
 * fills, per season, the sash area, the window-equivalent outdoor air volume and its real-volume
 * variant from AlmDocument queries, then fills the load values for each entry of
 * Constant.CalcTimes. Which windows count depends on loadTotalInfo.LoadTotal: whole-room totals,
 * the sum over directions the parent does not treat as load zones, nothing for the outdoor-air
 * category, or the single direction of the category. Loads come from GetLoadValue, which walks the
 * room's window-glass structures and adds sensible and latent draft heat into the caller's
 * accumulators, while the parent decides load zones and which air-conditioning modes are
 * calculated.
 */
using System;
using System.Collections.Generic;

using AlriDex.Common;

using static Belnedex.CommonEntity.Building;

using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 室負荷計算クラス(すきま風)
    /// </summary>
    public class CalcDraftLoadSashAtRoom
    {
        private AlmDocument document = null;
        private Room room = null;
        /// <summary>
        /// Structures of the room passed to every AlmDocument area and volume query; GetLoadValue
        /// only uses entries whose StructureType is 窓ガラス.
        /// </summary>
        private List<RoomStructure> structures = null;
        private LoadTotalInfo loadTotalInfo;
        /// <summary>
        /// Owning calculator that answers IsLoadZone and IsAirConditioningCalc; it is dereferenced
        /// without a null check.
        /// </summary>
        private LoadValuesAtRoomClass parent = null;

        /// <summary>
        /// Only stores the references; all work happens in Calc.
        /// </summary>
        public CalcDraftLoadSashAtRoom(AlmDocument document, Room room, List<RoomStructure> structures, LoadTotalInfo loadTotalInfo, LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.structures = structures;
            this.loadTotalInfo = loadTotalInfo;
            this.parent = parent;
        }

        /// <summary>
        /// すきま風負荷計算を行う
        /// </summary>
        /// <returns>結果の室負荷計算結果オブジェクト</returns>
        public DraftLoadSash Calc()
        {
            // The result is tagged with the category, and LoadValue is replaced with a fresh
            // object that the load loop below fills per calculation time.
            DraftLoadSash returnValue = new DraftLoadSash(loadTotalInfo.LoadTotal);

            returnValue.LoadValue = new LoadValue();

            // First pass: per season, gather sash area and window-equivalent air volumes, which
            // are season-wide figures rather than hourly ones.
            foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
            {
                // 面積
                decimal refArea = 0;
                // 窓相当外気量
                decimal refBlowVolume = 0;
                // 窓相当外気量（実量）
                decimal refBlowVolumeReal = 0;


                // Despite their names, forRSH carries an area, forRLH an air volume and forRTH a
                // real air volume; they become the LH rows of the three totals below, while the
                // ref values become the SH rows.
                decimal forRSH = 0;
                decimal forRLH = 0;
                decimal forRTH = 0;

                switch (loadTotalInfo.LoadTotal)
                {
                    // Whole-room categories take every window regardless of direction, and the LH
                    // rows mirror the SH rows.
                    case LoadTotalType.合計:
                    case LoadTotalType.外皮_内部:
                        // 面積
                        refArea = document.GetDraftSashSpaceTotal(structures, season);
                        // 窓相当外気量
                        refBlowVolume = document.GetDraftSashWindVolume(structures, season);
                        // 窓相当外気量（実量）
                        refBlowVolumeReal = document.GetDraftSashWindVolume(structures, season, null, true);

                        forRSH = refArea;
                        forRLH = refBlowVolume;
                        forRTH = refBlowVolumeReal;
                        break;
                    case LoadTotalType.内部_外気:
                    case LoadTotalType.内部:
                        // Sums every category that has a direction and that the parent does not
                        // treat as a load zone; entries with a null Direction are skipped, so two
                        // qualifying directions with areas 1.5 and 2.0 give refArea 3.5.
                        foreach (LoadTotalInfo loadTotalInfoWork in Constant.LoadTotals.Values)
                        {
                            LoadTotalInfo loadTotalInfoWorkCore = loadTotalInfoWork;

                            if (loadTotalInfoWorkCore.Direction != null
                                && !parent.IsLoadZone(loadTotalInfoWorkCore))
                            {
                                // 面積
                                refArea += document.GetDraftSashSpaceTotal(structures, season, loadTotalInfoWorkCore.Direction);
                                // 窓相当外気量
                                refBlowVolume += document.GetDraftSashWindVolume(structures, season, loadTotalInfoWorkCore.Direction);
                                // 窓相当外気量（実量）
                                refBlowVolumeReal += document.GetDraftSashWindVolume(structures, season, loadTotalInfoWorkCore.Direction, true);
                            }
                        }

                        // In summer the LH rows repeat the directional sums; in any other season
                        // they take the undirected whole-room figures, so winter SH and LH rows
                        // can differ.
                        if (season == SeasonType.夏期)
                        {
                            forRSH = refArea;
                            forRLH = refBlowVolume;
                            forRTH = refBlowVolumeReal;
                        }
                        else
                        {
                            forRSH = document.GetDraftSashSpaceTotal(structures, season);
                            forRLH = document.GetDraftSashWindVolume(structures, season);
                            forRTH = document.GetDraftSashWindVolume(structures, season, null, true);
                        }

                        break;
                    // The outdoor-air category leaves every figure at zero, so all its area and
                    // volume rows are zero.
                    case LoadTotalType.外気:
                        break;
                    // Any other category is a single-direction one: only windows facing
                    // loadTotalInfo.Direction count, and outside summer forRSH, forRLH and forRTH
                    // stay zero, so the winter LH rows are zero and TH equals SH.
                    default:
                        // 面積
                        refArea = document.GetDraftSashSpaceTotal(structures, season, loadTotalInfo.Direction);
                        // 窓相当外気量
                        refBlowVolume = document.GetDraftSashWindVolume(structures, season, loadTotalInfo.Direction);
                        // 窓相当外気量（実量）
                        refBlowVolumeReal = document.GetDraftSashWindVolume(structures, season, loadTotalInfo.Direction, true);

                        if (season == SeasonType.夏期)
                        {
                            forRSH = refArea;
                            forRLH = refBlowVolume;
                            forRTH = refBlowVolumeReal;
                            break;
                        }
                        else
                        {
                            break;
                        }
                }

                // Only 夏期 and 冬期 are written; figures computed for any other season are dropped.
                switch (season)
                {
                    case SeasonType.夏期:
                        // すきま風面積/夏期
                        returnValue.SashAreaTotal.SummerSH.At09 = refArea;
                        // Summer rows get the same value in the 09, 12, 14 and 16 slots because
                        // area and volume do not vary by hour.
                        returnValue.SashAreaTotal.SummerSH.At12 = refArea;
                        returnValue.SashAreaTotal.SummerSH.At14 = refArea;
                        returnValue.SashAreaTotal.SummerSH.At16 = refArea;
                        returnValue.SashAreaTotal.SummerLH.At09 = forRSH;
                        returnValue.SashAreaTotal.SummerLH.At12 = forRSH;
                        returnValue.SashAreaTotal.SummerLH.At14 = forRSH;
                        returnValue.SashAreaTotal.SummerLH.At16 = forRSH;
                        // TH is the sum of the SH and LH rows; for a whole-room category with
                        // refArea 2.5, SH and LH are both 2.5 and TH is 5.0.
                        returnValue.SashAreaTotal.SummerTH.At09 = refArea + forRSH;
                        returnValue.SashAreaTotal.SummerTH.At12 = refArea + forRSH;
                        returnValue.SashAreaTotal.SummerTH.At14 = refArea + forRSH;
                        returnValue.SashAreaTotal.SummerTH.At16 = refArea + forRSH;

                        // 窓相当外気量/夏期
                        returnValue.WindVolumeTotal.SummerSH.At09 = refBlowVolume;
                        returnValue.WindVolumeTotal.SummerSH.At12 = refBlowVolume;
                        returnValue.WindVolumeTotal.SummerSH.At14 = refBlowVolume;
                        returnValue.WindVolumeTotal.SummerSH.At16 = refBlowVolume;
                        returnValue.WindVolumeTotal.SummerLH.At09 = forRLH;
                        returnValue.WindVolumeTotal.SummerLH.At12 = forRLH;
                        returnValue.WindVolumeTotal.SummerLH.At14 = forRLH;
                        returnValue.WindVolumeTotal.SummerLH.At16 = forRLH;
                        returnValue.WindVolumeTotal.SummerTH.At09 = refBlowVolume + forRLH;
                        returnValue.WindVolumeTotal.SummerTH.At12 = refBlowVolume + forRLH;
                        returnValue.WindVolumeTotal.SummerTH.At14 = refBlowVolume + forRLH;
                        returnValue.WindVolumeTotal.SummerTH.At16 = refBlowVolume + forRLH;

                        // 窓相当外気量（実量）/夏期
                        returnValue.WindVolumeTotalReal.SummerSH.At09 = refBlowVolumeReal;
                        returnValue.WindVolumeTotalReal.SummerSH.At12 = refBlowVolumeReal;
                        returnValue.WindVolumeTotalReal.SummerSH.At14 = refBlowVolumeReal;
                        returnValue.WindVolumeTotalReal.SummerSH.At16 = refBlowVolumeReal;
                        returnValue.WindVolumeTotalReal.SummerLH.At09 = forRTH;
                        returnValue.WindVolumeTotalReal.SummerLH.At12 = forRTH;
                        returnValue.WindVolumeTotalReal.SummerLH.At14 = forRTH;
                        returnValue.WindVolumeTotalReal.SummerLH.At16 = forRTH;
                        returnValue.WindVolumeTotalReal.SummerTH.At09 = refBlowVolumeReal + forRTH;
                        returnValue.WindVolumeTotalReal.SummerTH.At12 = refBlowVolumeReal + forRTH;
                        returnValue.WindVolumeTotalReal.SummerTH.At14 = refBlowVolumeReal + forRTH;
                        returnValue.WindVolumeTotalReal.SummerTH.At16 = refBlowVolumeReal + forRTH;

                        break;
                    // Winter keeps a single value per row instead of four hourly ones.
                    case SeasonType.冬期:
                        // すきま風面積/冬期
                        returnValue.SashAreaTotal.WinterSH = refArea;
                        returnValue.SashAreaTotal.WinterLH = forRSH;
                        returnValue.SashAreaTotal.WinterTH = refArea + forRSH;

                        // 窓相当外気量/冬期
                        returnValue.WindVolumeTotal.WinterSH = refBlowVolume;
                        returnValue.WindVolumeTotal.WinterLH = forRLH;
                        returnValue.WindVolumeTotal.WinterTH = refBlowVolume + forRLH;

                        // 窓相当外気量（実量）/冬期
                        returnValue.WindVolumeTotalReal.WinterSH = refBlowVolumeReal;
                        returnValue.WindVolumeTotalReal.WinterLH = forRTH;
                        returnValue.WindVolumeTotalReal.WinterTH = refBlowVolumeReal + forRTH;

                        break;
                }
            }

            // 負荷
            foreach (CalcTimeInfo calcTimeInfo in Constant.CalcTimes)
            {
                // 負荷
                decimal workRSH = 0;
                // Accumulators are reset for each calculation time because GetLoadValue adds into
                // them rather than assigning.
                decimal workRLH = 0;
                switch (loadTotalInfo.LoadTotal)
                {
                    case LoadTotalType.合計:
                    case LoadTotalType.外皮_内部:
                        // Whole-room categories take full heat, sensible and latent, from every
                        // window.
                        GetLoadValue(calcTimeInfo, HeatType.全熱, null, ref workRSH, ref workRLH);
                        break;
                    case LoadTotalType.内部_外気:
                    case LoadTotalType.内部:
                        foreach (LoadTotalInfo loadTotalInfoWork in Constant.LoadTotals.Values)
                        {
                            LoadTotalInfo loadTotalInfoWorkCore = loadTotalInfoWork;

                            if (loadTotalInfoWorkCore.Direction != null
                                && !parent.IsLoadZone(loadTotalInfoWorkCore))
                            {
                                // By direction, summer adds both sensible and latent heat, while
                                // other seasons add only sensible heat.
                                if (calcTimeInfo.Season == SeasonType.夏期)
                                {
                                    GetLoadValue(calcTimeInfo, HeatType.全熱, loadTotalInfoWorkCore.Direction, ref workRSH, ref workRLH);
                                }
                                else
                                {
                                    GetLoadValue(calcTimeInfo, HeatType.顕熱, loadTotalInfoWorkCore.Direction, ref workRSH, ref workRLH);
                                }
                            }
                        }

                        // Winter latent heat is added once from every window with no direction
                        // filter, since the directional loop above added only sensible heat; with
                        // two qualifying directions, SH is their two sensible sums and LH is the
                        // whole room's latent sum.
                        if (calcTimeInfo.Season == SeasonType.冬期)
                        {
                            GetLoadValue(calcTimeInfo, HeatType.潜熱, null, ref workRSH, ref workRLH);
                        }
                        break;
                    // Outdoor-air category: both loads stay zero.
                    case LoadTotalType.外気:
                        break;
                    // Single-direction categories: full heat in summer, sensible only otherwise,
                    // so the winter LH stays zero.
                    default:
                        if (calcTimeInfo.Season == SeasonType.夏期)
                        {
                            GetLoadValue(calcTimeInfo, HeatType.全熱, loadTotalInfo.Direction, ref workRSH, ref workRLH);
                            break;
                        }
                        else
                        {
                            GetLoadValue(calcTimeInfo, HeatType.顕熱, loadTotalInfo.Direction, ref workRSH, ref workRLH);
                            break;
                        }
                }

                // Each calculation time fills its own slot, four in summer and one in winter; a
                // CalcTime matching none of these cases is not stored.
                switch (calcTimeInfo.CalcTime)
                {
                    case CalcTimeType.夏期_9:
                        returnValue.LoadValue.SummerSH.At09 = workRSH;
                        returnValue.LoadValue.SummerLH.At09 = workRLH;
                        // TH is SH plus LH, so 300 sensible and 120 latent give 420.
                        returnValue.LoadValue.SummerTH.At09 = workRSH + workRLH;
                        break;
                    case CalcTimeType.夏期_12:
                        returnValue.LoadValue.SummerSH.At12 = workRSH;
                        returnValue.LoadValue.SummerLH.At12 = workRLH;
                        returnValue.LoadValue.SummerTH.At12 = workRSH + workRLH;
                        break;
                    case CalcTimeType.夏期_14:
                        returnValue.LoadValue.SummerSH.At14 = workRSH;
                        returnValue.LoadValue.SummerLH.At14 = workRLH;
                        returnValue.LoadValue.SummerTH.At14 = workRSH + workRLH;
                        break;
                    case CalcTimeType.夏期_16:
                        returnValue.LoadValue.SummerSH.At16 = workRSH;
                        returnValue.LoadValue.SummerLH.At16 = workRLH;
                        returnValue.LoadValue.SummerTH.At16 = workRSH + workRLH;
                        break;
                    case CalcTimeType.冬期:
                        returnValue.LoadValue.WinterSH = workRSH;
                        returnValue.LoadValue.WinterLH = workRLH;
                        returnValue.LoadValue.WinterTH = workRSH + workRLH;
                        break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 負荷計算を行う。
        /// </summary>
        /// <param name="calcTimeInfo">計算時刻の情報</param>
        /// <param name="heat">計算する熱の種類</param>
        /// <param name="direction">方位を指定する場合はその方位</param>
        /// <param name="refSH">計算結果の顕熱</param>
        /// <param name="refLH">計算結果の潜熱</param>
        public void GetLoadValue(CalcTimeInfo calcTimeInfo, HeatType heat, DirectionTypes? direction, ref decimal refSH, ref decimal refLH)
        {
            // Adds the draft heat of matching windows into refSH and refLH without resetting them,
            // so callers can sum several directions; when the room's draft category is 計算しない it
            // returns at once and leaves both unchanged.
            if (room.DraftLoadSashCalcCategory == SashDraftCalcType.計算しない)
            {
                return;
            }
            foreach (RoomStructure workStructure in structures)
            {
                // Only window-glass structures flagged for calculation in this season contribute.
                if (workStructure.StructureType == ComponentTypes.窓ガラス
                    && workStructure.CalcCategory(calcTimeInfo.Season))
                {
                    // A null direction means every window; otherwise windows facing elsewhere are
                    // skipped.
                    if (direction != null)
                    {
                        if (workStructure.Direction != direction.Value)
                        {
                            continue;
                        }
                    }

                    // 負荷計算用風量
                    decimal airVolume = workStructure.AirVolume(calcTimeInfo.Season).ToDecimal();

                    // The window's seasonal air volume only becomes heat when the parent
                    // calculates this time's air-conditioning mode; otherwise the window adds
                    // nothing.
                    if (parent.IsAirConditioningCalc(calcTimeInfo.Aircon))
                    {
                        // GetRoomDt and GetRoomDx are read per season and time index; the sensible
                        // formula takes dt and the latent one dx, each with the same air volume.
                        decimal dt = document.GetRoomDt(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);
                        decimal dx = document.GetRoomDx(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);
                        decimal workSH = HeatCalcClass.GetDraftLoadSH(airVolume, dt, calcTimeInfo.Season);
                        decimal workLH = HeatCalcClass.GetDraftLoadLH(airVolume, dx, calcTimeInfo.Season);

                        // 全熱 adds both parts, 顕熱 only sensible and 潜熱 only latent; both parts are
                        // computed either way.
                        if (heat == HeatType.全熱 || heat == HeatType.顕熱)
                        {
                            // room.MinusFilter is applied to each window's value before it is
                            // summed, not to the total.
                            refSH += room.MinusFilter(calcTimeInfo.Aircon, workSH).ToDecimal();
                        }
                        if (heat == HeatType.全熱 || heat == HeatType.潜熱)
                        {
                            refLH += room.MinusFilter(calcTimeInfo.Aircon, workLH).ToDecimal();
                        }
                    }
                }
            }
        }
    }
}

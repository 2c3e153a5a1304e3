/*
 * Assembles one room's load breakdown for one load-total category and rolls it up into the room's
 * final load. Calc asks the parent for each component: walls, glass, lighting, occupants, other
 * and sash drafts. It stores each on the result and sums each group with SumLoadValue. The four
 * group sums form the room subtotal, which CalcLoadIndoorValue multiplies slot by slot by the
 * season coefficients. The parent then combines that room load with the outdoor-air load into the
 * system total. Every parent call receives the same loadTotalInfo.
 */
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using log4net;
using System.Collections.Generic;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 室ごとの空調負荷計算クラス
    /// </summary>
    public class CalcLoadTotalAtRoom
    {
        private AlmDocument document;
        private Belnedex.Brarerex.AcLoad6.Model.Entity.Room room;
        /// <summary>
        /// Category descriptor passed to every parent component call; its LoadTotal value also
        /// labels the result.
        /// </summary>
        private LoadTotalInfo loadTotalInfo;
        private LoadValuesAtRoomClass parent;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">空調負荷ドキュメントモデル</param>
        /// <param name="room">室データ</param>
        /// <param name="loadTotalInfo">負荷集計情報</param>
        /// <param name="parent">親クラス</param>
        public CalcLoadTotalAtRoom(AlmDocument document,
                                    Belnedex.Brarerex.AcLoad6.Model.Entity.Room room,
                                    LoadTotalInfo loadTotalInfo,
                                    LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.loadTotalInfo = loadTotalInfo;
            this.parent = parent;
        }

        /// <summary>
        /// 負荷集計計算
        /// </summary>
        /// <returns>計算結果</returns>
        public RoomLoadByCategory Calc()
        {
            logger.Info(LogUtility.GetStartLog("roomID:{0}", room.ID));

            // The result is tagged with the category and the room area before any component is
            // filled in.
            RoomLoadByCategory result = new RoomLoadByCategory(loadTotalInfo.LoadTotal, room.Area);

            // 構造体
            result.LoadValue.StructureLoad.AddRange(parent.Walls(loadTotalInfo));

            // SumLoadValue needs bare LoadValues, so each wall item's LoadValue is copied into a
            // plain list.
            List<LoadValue> structureLoad = new List<LoadValue>();
            foreach (StructureLoad item in result.LoadValue.StructureLoad)
            {
                structureLoad.Add(item.LoadValue);
            }
            // StructureLoadTotal must be set here because the subtotal step below reads it; the
            // same holds for the glass and inner totals.
            result.LoadValue.StructureLoadTotal = SumLoadValue(structureLoad);

            // ガラス面
            result.LoadValue.GlassSurfaceLoad.AddRange(parent.Glasses(loadTotalInfo));

            List<LoadValue> glassSurfaceLoad = new List<LoadValue>();
            foreach (GlassSurfaceLoad item in result.LoadValue.GlassSurfaceLoad)
            {
                glassSurfaceLoad.Add(item.LoadValue);
            }
            result.LoadValue.GlassSurfaceLoadTotal = SumLoadValue(glassSurfaceLoad);

            // 室内発熱
            result.LoadValue.LightingLoad = parent.Lighting(loadTotalInfo);
            result.LoadValue.HumanLoad = parent.Human(loadTotalInfo);
            result.LoadValue.OtherLoad = parent.Other(loadTotalInfo);

            List<LoadValue> innerLoad = new List<LoadValue>();
            innerLoad.Add(result.LoadValue.LightingLoad);
            innerLoad.Add(result.LoadValue.HumanLoad);
            // Other load comes wrapped in an object, so its inner LoadValue is taken for the sum.
            innerLoad.Add(result.LoadValue.OtherLoad.LoadValue);
            result.LoadValue.InnerLoadTotal = SumLoadValue(innerLoad);

            // サッシすき間
            result.LoadValue.DraftLoadSash = parent.SashDrafts(loadTotalInfo);

            List<LoadValue> draftLoadSash = new List<LoadValue>();
            foreach (DraftLoadSash item in result.LoadValue.DraftLoadSash)
            {
                draftLoadSash.Add(item.LoadValue);
            }
            // The sash draft sum stays local: only the item list is stored on the result, and this
            // sum feeds the subtotal.
            LoadValue draftLoadSashTotal = SumLoadValue(draftLoadSash);

            // 室負荷小計
            List<LoadValue> indoorLoadSubtotal = new List<LoadValue>();
            indoorLoadSubtotal.Add(result.LoadValue.StructureLoadTotal);
            indoorLoadSubtotal.Add(result.LoadValue.GlassSurfaceLoadTotal);
            indoorLoadSubtotal.Add(result.LoadValue.InnerLoadTotal);
            indoorLoadSubtotal.Add(draftLoadSashTotal);
            // Only the subtotal is summed with the filter on, so the parent's MinusFilter receives
            // the combined room figure rather than the separate groups.
            result.LoadValue.IndoorLoadSubtotal = SumLoadValue(indoorLoadSubtotal, true);

            // 負荷係数
            result.LoadValue.Coefficient = new LoadValue();
            // Both the subtotal and the coefficients must be on the result before the room load is
            // derived from them below.
            decimal loadSummerTotalCoefficient = parent.GetCoefficient(SeasonType.Summer);
            decimal loadWinterTotalCoefficient = parent.GetCoefficient(SeasonType.Winter);
            // Coefficients are written only into the summer sensible hours and the winter sensible
            // slot. The latent rate slots keep what a new LoadValue holds, and CalcLoadIndoorValue
            // reads them as they are.
            result.LoadValue.Coefficient.SummerSH.At09 = loadSummerTotalCoefficient;
            result.LoadValue.Coefficient.SummerSH.At12 = loadSummerTotalCoefficient;
            result.LoadValue.Coefficient.SummerSH.At14 = loadSummerTotalCoefficient;
            result.LoadValue.Coefficient.SummerSH.At16 = loadSummerTotalCoefficient;
            result.LoadValue.Coefficient.WinterSH = loadWinterTotalCoefficient;

            // 室負荷
            result.LoadValue.IndoorLoadTotal = CalcLoadIndoorValue(result.LoadValue.IndoorLoadSubtotal, result.LoadValue.Coefficient);

            // 予熱予冷外気負荷
            result.LoadValue.OutdoorAirLoad = parent.FreshAir(loadTotalInfo);

            // 系統負荷（合計）
            result.LoadValue.LoadTotal = parent.CalcLoadTotalValue(result.LoadValue.IndoorLoadTotal, result.LoadValue.OutdoorAirLoad);

            // The end entry is logged only on normal return.
            logger.Info(LogUtility.GetEndLog("roomID:{0}", room.ID));
            return result;
        }

        /// <summary>
        /// リストに積まれている負荷値を集計
        /// </summary>
        /// <param name="loadValues">負荷値のリスト</param>
        /// <returns>集計結果</returns>
        public LoadValue SumLoadValue(List<LoadValue> loadValues, bool minusFilter = false)
        {
            // Starts from a fresh LoadValue, so an empty list returns it untouched. Each of the
            // fifteen slots is accumulated independently through CalcUtility.AddValue, and the
            // totals are summed as stored rather than rebuilt from sensible plus latent.
            LoadValue result = new LoadValue();

            foreach (LoadValue item in loadValues)
            {
                result.SummerSH.At09 = CalcUtility.AddValue(result.SummerSH.At09, item.SummerSH.At09);
                result.SummerSH.At12 = CalcUtility.AddValue(result.SummerSH.At12, item.SummerSH.At12);
                result.SummerSH.At14 = CalcUtility.AddValue(result.SummerSH.At14, item.SummerSH.At14);
                result.SummerSH.At16 = CalcUtility.AddValue(result.SummerSH.At16, item.SummerSH.At16);
                result.SummerLH.At09 = CalcUtility.AddValue(result.SummerLH.At09, item.SummerLH.At09);
                result.SummerLH.At12 = CalcUtility.AddValue(result.SummerLH.At12, item.SummerLH.At12);
                result.SummerLH.At14 = CalcUtility.AddValue(result.SummerLH.At14, item.SummerLH.At14);
                result.SummerLH.At16 = CalcUtility.AddValue(result.SummerLH.At16, item.SummerLH.At16);
                result.SummerTH.At09 = CalcUtility.AddValue(result.SummerTH.At09, item.SummerTH.At09);
                result.SummerTH.At12 = CalcUtility.AddValue(result.SummerTH.At12, item.SummerTH.At12);
                result.SummerTH.At14 = CalcUtility.AddValue(result.SummerTH.At14, item.SummerTH.At14);
                result.SummerTH.At16 = CalcUtility.AddValue(result.SummerTH.At16, item.SummerTH.At16);
                result.WinterSH = CalcUtility.AddValue(result.WinterSH, item.WinterSH);
                result.WinterLH = CalcUtility.AddValue(result.WinterLH, item.WinterLH);
                result.WinterTH = CalcUtility.AddValue(result.WinterTH, item.WinterTH);
            }

            if (minusFilter)
            {
                // The sum is handed to the parent only after every item is accumulated, so it sees
                // the complete figure, never a partial one.
                parent.MinusFilter(result);
            }

            return result;
        }

        /// <summary>
        /// 室負荷計算【人・機】
        /// </summary>
        /// <param name="loadValues">室負荷小計</param>
        /// <param name="rate">負荷係数</param>
        /// <returns>計算結果</returns>
        public LoadValue CalcLoadIndoorValue(LoadValue loadValues, LoadValue rate)
        {
            // Each sensible and latent slot is multiplied by the matching rate slot.
            LoadValue result = new LoadValue();

            result.SummerSH.At09 = CalcUtility.MultValue(loadValues.SummerSH.At09, rate.SummerSH.At09, 0);
            result.SummerSH.At12 = CalcUtility.MultValue(loadValues.SummerSH.At12, rate.SummerSH.At12, 0);
            result.SummerSH.At14 = CalcUtility.MultValue(loadValues.SummerSH.At14, rate.SummerSH.At14, 0);
            result.SummerSH.At16 = CalcUtility.MultValue(loadValues.SummerSH.At16, rate.SummerSH.At16, 0);
            result.SummerLH.At09 = CalcUtility.MultValue(loadValues.SummerLH.At09, rate.SummerLH.At09, 0);
            result.SummerLH.At12 = CalcUtility.MultValue(loadValues.SummerLH.At12, rate.SummerLH.At12, 0);
            result.SummerLH.At14 = CalcUtility.MultValue(loadValues.SummerLH.At14, rate.SummerLH.At14, 0);
            result.SummerLH.At16 = CalcUtility.MultValue(loadValues.SummerLH.At16, rate.SummerLH.At16, 0);
            // Totals are rebuilt as the sum of the two products instead of scaling the subtotal's
            // own totals, so they stay consistent with the scaled parts.
            result.SummerTH.At09 = CalcUtility.AddValue(result.SummerSH.At09, result.SummerLH.At09);
            result.SummerTH.At12 = CalcUtility.AddValue(result.SummerSH.At12, result.SummerLH.At12);
            result.SummerTH.At14 = CalcUtility.AddValue(result.SummerSH.At14, result.SummerLH.At14);
            result.SummerTH.At16 = CalcUtility.AddValue(result.SummerSH.At16, result.SummerLH.At16);
            // Winter follows the same rule with its single set of slots.
            result.WinterSH = CalcUtility.MultValue(loadValues.WinterSH, rate.WinterSH, 0);
            result.WinterLH = CalcUtility.MultValue(loadValues.WinterLH, rate.WinterLH, 0);
            result.WinterTH = CalcUtility.AddValue(result.WinterSH, result.WinterLH);

            return result;
        }

        /// <summary>
        /// Class-wide log4net logger named after the declaring type, used for the start and end
        /// entries in Calc.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
    }
}

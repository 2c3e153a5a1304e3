/*
 * Assembles one room's full load breakdown for one load-total category. Calc collects component
 * results from the parent (walls, glass, lighting, people, other, window drafts, outdoor air) and
 * sums each group with SumLoadValue. It then sums the group totals into an indoor subtotal with
 * the parent's minus filter applied, scales that subtotal by the parent's summer and winter
 * coefficients through CalcLoadIndoorValue, and finally lets the parent combine the indoor total
 * with the outdoor-air load. The order matters because each total reads the ones stored before it.
 */
using System.Collections.Generic;

using AlriDex.Common;

using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 室負荷計算クラス
    /// </summary>
    public class CalcLoadTotalAtRoom
    {
        private AlmDocument document = null;
        private Room room = null;
        private LoadTotalInfo loadTotalInfo;
        private LoadValuesAtRoomClass parent = null;

        public CalcLoadTotalAtRoom(AlmDocument document, Room room, LoadTotalInfo loadTotalInfo, LoadValuesAtRoomClass parent)
        { 
            this.document = document;
            this.room = room;
            this.loadTotalInfo = loadTotalInfo;
            this.parent = parent;
        }

        /// <summary>
        /// 室負荷計算を行う
        /// </summary>
        /// <returns>結果の室負荷計算結果オブジェクト</returns>
        public RoomLoadByCategory Calc()
        {
            // The result is tagged with the category and the room's area.
            RoomLoadByCategory returnValue = new RoomLoadByCategory(loadTotalInfo.LoadTotal, room.Area);

            // 熱貫流負荷
            returnValue.LoadValue.StructureLoad.AddRange(parent.Walls(loadTotalInfo));

            // Each group total is built from a fresh list of the items' LoadValue objects.
            List<LoadValue> workLoadValues = new List<LoadValue>();
            foreach (StructureLoad item in returnValue.LoadValue.StructureLoad)
            {
                workLoadValues.Add(item.LoadValue);
            }
            returnValue.LoadValue.StructureLoadTotal = SumLoadValue(workLoadValues);

            // ガラス面負荷
            returnValue.LoadValue.GlassSurfaceLoad.AddRange(parent.Glasses(loadTotalInfo));
            workLoadValues = new List<LoadValue>();
            foreach (GlassSurfaceLoad item in returnValue.LoadValue.GlassSurfaceLoad)
            {
                workLoadValues.Add(item.LoadValue);
            }
            returnValue.LoadValue.GlassSurfaceLoadTotal = SumLoadValue(workLoadValues);

            // 照明
            returnValue.LoadValue.LightingLoad = parent.Lighting(loadTotalInfo);
            // 人体発熱
            returnValue.LoadValue.HumanLoad = parent.Human(loadTotalInfo);
            // その他
            returnValue.LoadValue.OtherLoad = parent.Other(loadTotalInfo);
            workLoadValues = new List<LoadValue>();
            workLoadValues.Add(returnValue.LoadValue.LightingLoad);
            workLoadValues.Add(returnValue.LoadValue.HumanLoad);
            workLoadValues.Add(returnValue.LoadValue.OtherLoad.LoadValue);
            // Inner load is lighting plus people plus the other load's values.
            returnValue.LoadValue.InnerLoadTotal = SumLoadValue(workLoadValues);
            // すきま風
            returnValue.LoadValue.DraftLoadSash = parent.SashDrafts(loadTotalInfo);
            workLoadValues = new List<LoadValue>();
            foreach (DraftLoadSash item in returnValue.LoadValue.DraftLoadSash)
            {
                workLoadValues.Add(item.LoadValue);
            }
            // The draft total is kept only locally: it feeds the subtotal, but unlike the other
            // groups no draft total is stored on the result.
            LoadValue workDraftLoadSash = SumLoadValue(workLoadValues);

            // 室負荷（小計）
            workLoadValues = new List<LoadValue>();
            workLoadValues.Add(returnValue.LoadValue.StructureLoadTotal);
            workLoadValues.Add(returnValue.LoadValue.GlassSurfaceLoadTotal);
            workLoadValues.Add(returnValue.LoadValue.InnerLoadTotal);
            workLoadValues.Add(workDraftLoadSash);
            // Only the subtotal is passed through parent.MinusFilter; the group totals above stay
            // unfiltered.
            returnValue.LoadValue.IndoorLoadSubtotal = SumLoadValue(workLoadValues, true);
            
            // 安全率
            returnValue.LoadValue.Coefficient = new LoadValue();
            // Only sensible coefficient slots are set, the four summer hours from the summer
            // coefficient and WinterSH from the winter one; the latent slots keep what a new
            // LoadValue holds.
            decimal workCoefficient = parent.GetCoefficient(SeasonType.夏期);
            decimal workCoefficientWinter = parent.GetCoefficient(SeasonType.冬期);
            returnValue.LoadValue.Coefficient.SummerSH.At09 = workCoefficient;
            returnValue.LoadValue.Coefficient.SummerSH.At12 = workCoefficient;
            returnValue.LoadValue.Coefficient.SummerSH.At14 = workCoefficient;
            returnValue.LoadValue.Coefficient.SummerSH.At16 = workCoefficient;
            returnValue.LoadValue.Coefficient.WinterSH = workCoefficientWinter;
            
            // 室負荷（合計）
            returnValue.LoadValue.IndoorLoadTotal = CalcLoadIndoorValue(returnValue.LoadValue.IndoorLoadSubtotal, returnValue.LoadValue.Coefficient);
            // 外気負荷
            returnValue.LoadValue.OutdoorAirLoad = parent.FreshAir(loadTotalInfo);
            
            // 合計負荷
            returnValue.LoadValue.LoadTotal = parent.CalcLoadTotalValue(returnValue.LoadValue.IndoorLoadTotal, returnValue.LoadValue.OutdoorAirLoad);

            return returnValue;
        }

        /// <summary>
        /// 負荷計算の集計を行う
        /// </summary>
        public LoadValue SumLoadValue(List<LoadValue> loadValues, bool minusFilter = false)
        {
            // Adds every slot of every item through AddValue, including TH, which is summed from
            // the items rather than rebuilt from SH and LH; an empty list returns a new LoadValue
            // untouched.
            LoadValue returnValue = new LoadValue();
            foreach (LoadValue item in loadValues)
            {
                returnValue.SummerSH.At09 = returnValue.SummerSH.At09.AddValue(item.SummerSH.At09);
                returnValue.SummerSH.At12 = returnValue.SummerSH.At12.AddValue(item.SummerSH.At12);
                returnValue.SummerSH.At14 = returnValue.SummerSH.At14.AddValue(item.SummerSH.At14);
                returnValue.SummerSH.At16 = returnValue.SummerSH.At16.AddValue(item.SummerSH.At16);
                returnValue.SummerLH.At09 = returnValue.SummerLH.At09.AddValue(item.SummerLH.At09);
                returnValue.SummerLH.At12 = returnValue.SummerLH.At12.AddValue(item.SummerLH.At12);
                returnValue.SummerLH.At14 = returnValue.SummerLH.At14.AddValue(item.SummerLH.At14);
                returnValue.SummerLH.At16 = returnValue.SummerLH.At16.AddValue(item.SummerLH.At16);
                returnValue.SummerTH.At09 = returnValue.SummerTH.At09.AddValue(item.SummerTH.At09);
                returnValue.SummerTH.At12 = returnValue.SummerTH.At12.AddValue(item.SummerTH.At12);
                returnValue.SummerTH.At14 = returnValue.SummerTH.At14.AddValue(item.SummerTH.At14);
                returnValue.SummerTH.At16 = returnValue.SummerTH.At16.AddValue(item.SummerTH.At16);
                returnValue.WinterSH = returnValue.WinterSH.AddValue(item.WinterSH);
                returnValue.WinterLH = returnValue.WinterLH.AddValue(item.WinterLH);
                returnValue.WinterTH = returnValue.WinterTH.AddValue(item.WinterTH);
            }

            // When requested, parent.MinusFilter is applied to the finished sum before it is
            // returned.
            if (minusFilter)
            {
                parent.MinusFilter(returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Combines each SH and LH slot with the matching slot of rate through MultValue, then
        /// rebuilds TH as SH plus LH, so TH reflects the scaled parts and the TH slots of rate are
        /// never read.
        /// </summary>
        public LoadValue CalcLoadIndoorValue(LoadValue loadValues, LoadValue rate)
        {
            LoadValue returnValue = new LoadValue();

            returnValue.SummerSH.At09 = loadValues.SummerSH.At09.MultValue(rate.SummerSH.At09);
            returnValue.SummerSH.At12 = loadValues.SummerSH.At12.MultValue(rate.SummerSH.At12);
            returnValue.SummerSH.At14 = loadValues.SummerSH.At14.MultValue(rate.SummerSH.At14);
            returnValue.SummerSH.At16 = loadValues.SummerSH.At16.MultValue(rate.SummerSH.At16);
            returnValue.SummerLH.At09 = loadValues.SummerLH.At09.MultValue(rate.SummerLH.At09);
            returnValue.SummerLH.At12 = loadValues.SummerLH.At12.MultValue(rate.SummerLH.At12);
            returnValue.SummerLH.At14 = loadValues.SummerLH.At14.MultValue(rate.SummerLH.At14);
            returnValue.SummerLH.At16 = loadValues.SummerLH.At16.MultValue(rate.SummerLH.At16);
            returnValue.SummerTH.At09 = returnValue.SummerSH.At09.AddValue(returnValue.SummerLH.At09);
            returnValue.SummerTH.At12 = returnValue.SummerSH.At12.AddValue(returnValue.SummerLH.At12);
            returnValue.SummerTH.At14 = returnValue.SummerSH.At14.AddValue(returnValue.SummerLH.At14);
            returnValue.SummerTH.At16 = returnValue.SummerSH.At16.AddValue(returnValue.SummerLH.At16);
            returnValue.WinterSH = loadValues.WinterSH.MultValue(rate.WinterSH);
            returnValue.WinterLH = loadValues.WinterLH.MultValue(rate.WinterLH);
            returnValue.WinterTH = returnValue.WinterSH.AddValue(returnValue.WinterLH);

            return returnValue;
        }
    }
}

/*
 * Computes a room's door draft load for each calculation time and returns it as a DraftLoadDoor.
 * Calc first copies the room's summer and winter door draft volumes into the result, picking the
 * seasons by load total type. It then walks Constant.CalcTimes. For each time whose
 * air-conditioning system the parent calculates, it gets sensible and latent heat from
 * HeatCalcClass using the document's room dt/dx values, applies the room's filter adjustment and
 * stores them in the matching slot. The document, room, load total info and parent are fixed at
 * construction and shared by every Calc call.
 */
using System;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Common;
using AlriDex.Common;
using log4net;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 隙間風負荷計算クラス（室レベル）
    /// </summary>
    public class CalcDraftLoadDoorAtRoom
    {
        private AlmDocument document;
        private Room room;
        private LoadTotalInfo loadTotalInfo;
        /// <summary>
        /// Decides through IsAirConditioningCalc which calculation times are processed; Calc skips
        /// the others and leaves their slots unchanged.
        /// </summary>
        private LoadValuesAtRoomClass parent;

        // ログ
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Leaves all four fields null, so Calc needs an instance built with the other constructor,
        /// since it reads room.ID first.
        /// </summary>
        public CalcDraftLoadDoorAtRoom() { }


        public CalcDraftLoadDoorAtRoom(AlmDocument document,Room room, LoadTotalInfo loadTotalInfo, LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.loadTotalInfo = loadTotalInfo;
            this.parent = parent;
        }

        /// <summary>
        /// 計算
        /// </summary>
        /// <returns>隙間風計算結果</returns>
        public DraftLoadDoor Calc()
        {
            logger.Info(LogUtility.GetStartLog("roomID:{0}", room.ID));

            // The result carries the load total type, and the season loop below selects seasons by
            // that same type.
            DraftLoadDoor result = new DraftLoadDoor(loadTotalInfo.LoadTotal);

            //隙間風量(扉)[定常]入力の場合
            foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
            {
                //冷房設備能力計算の場合か
                if (loadTotalInfo.LoadTotal == LoadTotalType.CoolingEquipmentCapacityCalc ||
                    loadTotalInfo.LoadTotal == LoadTotalType.CoolingTankCalc ||
                    loadTotalInfo.LoadTotal == LoadTotalType.CoolingCoilCalc ||
                    loadTotalInfo.LoadTotal == LoadTotalType.CoolingDuctCalc ) 
                {
                    //夏期か？
                    if (season == SeasonType.Summer)
                    {
                        // Door draft volumes for both seasons are assigned for the cooling load-total types;
                        // for any other type only the winter volume is stored, and the calculation below
                        // uses whatever the result already holds.
                        result.SummerDraftVolme = room.DraftLoadDoorAirVolume(season);
                    }
                    else //冬期か？
                    {
                        // Every season value other than Summer writes here, so with more than two
                        // season values the last non-summer one in enum order wins.
                        result.WinterDraftVolme = room.DraftLoadDoorAirVolume(season);
                    }
                }
                else if (season != SeasonType.Summer) //暖房計算：冬期
                {
                    // For non-cooling load total types, Summer is skipped entirely and
                    // SummerDraftVolme keeps whatever the new result started with.
                    result.WinterDraftVolme = room.DraftLoadDoorAirVolume(season);
                }
            }

            //計算
            foreach (CalcTimeInfo info in Constant.CalcTimes)
            {
                //計算対象か
                if (parent.IsAirConditioningCalc(info.Aircon))
                {
                    decimal dt = document.GetRoomDt(room, info.Season, info.TimeIndex);
                    decimal dx = document.GetRoomDx(room, info.Season, info.TimeIndex);
                    decimal sh;
                    sh = 0;
                    decimal lh;
                    lh = 0;

                    // The volume is nullable because a season may never have been assigned above;
                    // it is handed to HeatCalcClass as is.
                    decimal? draftVolme = null;
                    if (info.Season == SeasonType.Summer) //夏期か？
                    {
                        draftVolme = result.SummerDraftVolme;
                    }
                    else //冬期
                    {
                        draftVolme = result.WinterDraftVolme;
                    }

                    // Sensible heat pairs the volume with dt and latent heat pairs it with dx,
                    // both for the same season and time index.
                    sh = HeatCalcClass.GetDraftLoadSH(draftVolme, dt, info.Season);
                    lh = HeatCalcClass.GetDraftLoadLH(draftVolme, dx, info.Season);

                    //フィルター装置に登録されているかチェックし、必要に応じて計算値をクリアする
                    sh = room.MinusFilter(info.Aircon, sh);
                    lh = room.MinusFilter(info.Aircon, lh);

                    // 結果格納
                    switch (info.CalcTime)
                    {
                        // The four summer times fill separate hourly slots, while the Winter case
                        // fills single scalar values. Any other CalcTime value stores nothing
                        // because the switch has no default.
                        case CalcTimeType.At09:
                            result.LoadValue.SummerSH.At09 = sh;
                            result.LoadValue.SummerLH.At09 = lh;
                            // Total heat is the sum after the filter adjustment, so sh 1200 and lh
                            // 300 give TH 1500, and a cleared pair gives 0.
                            result.LoadValue.SummerTH.At09 = sh + lh;
                            break;

                        case CalcTimeType.At12:
                            result.LoadValue.SummerSH.At12 = sh;
                            result.LoadValue.SummerLH.At12 = lh;
                            result.LoadValue.SummerTH.At12 = sh + lh;
                            break;

                        case CalcTimeType.At14:
                            result.LoadValue.SummerSH.At14 = sh;
                            result.LoadValue.SummerLH.At14 = lh;
                            result.LoadValue.SummerTH.At14 = sh + lh;
                            break;
                        case CalcTimeType.At16:
                            result.LoadValue.SummerSH.At16 = sh;
                            result.LoadValue.SummerLH.At16 = lh;
                            result.LoadValue.SummerTH.At16 = sh + lh;
                            break;

                        case CalcTimeType.Winter:
                            result.LoadValue.WinterSH = sh;
                            result.LoadValue.WinterLH = lh;
                            result.LoadValue.WinterTH = sh + lh;
                            break;
                    }

                }
            }

            logger.Info(LogUtility.GetEndLog("roomID:{0}", room.ID));

            // Slots for times that were skipped or not calculated keep the values DraftLoadDoor
            // was created with.
            return result;
        }
    }
}

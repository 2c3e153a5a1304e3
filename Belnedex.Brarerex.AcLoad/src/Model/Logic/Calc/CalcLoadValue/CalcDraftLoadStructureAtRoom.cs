/*
 * Computes the draft load of one sash structure in a room whose DraftLoadSashCalcCategory is
 * 包絡部入力. Calc walks Constant.CalcTimes and skips times that the structure's CalcCategory or the
 * room's AirconCalcType excludes. It creates the result only on the first kept time. GetLoadValue
 * then writes the sensible, latent and total load into that time's slot.
 */
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// [2090]部位単位の隙間風負荷を算出する
    /// </summary>
    public class CalcDraftLoadStructureAtRoom
    {

        /// <summary> ロガー対象を表すインスタンス </summary>

        private static log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);


        /// <summary> アクティブドキュメント </summary>
        private AlmDocument document;

        /// <summary> 部屋情報 </summary>
        private Room room;


        /// <summary> 部位情報 </summary>
        private RoomStructure structure;



        /// <summary>
        /// クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="document">アクティブドキュメント</param>
        /// <param name="room">部屋情報</param>
        /// <param name="structure">部位情報</param>
        public CalcDraftLoadStructureAtRoom(AlmDocument document, Room room, RoomStructure structure)
        {
            this.document = document;
            this.room = room;
            this.structure = structure;
        }

        #region 隙間風負荷の算出(部位)

        /// <summary>
        /// 隙間風負荷を算出する
        /// </summary>
        /// <returns></returns>
        public DraftLoadRoomStructure Calc()
        {
            logger.Info(LogUtility.GetStartLog("roomID:{0}", room.ID));
            DraftLoadRoomStructure _res = null;
            // Any other room category, or any structure that is not 建具, yields null.
            if (room.DraftLoadSashCalcCategory == SashDraftCalcType.包絡部入力 && structure.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.建具)
            {
                //部屋が包絡部入力かつ建具の場合
                foreach (var calcTime in Constant.CalcTimes)
                {
                    //設計条件チェック
                    if (!structure.CalcCategory(calcTime.Season)) continue;
                    //種別チェック
                    if (room.AirconCalcType == AirconCalcType.冷房時 && calcTime.Season != SeasonType.夏) continue;
                    // Together with the 冷房時 check above, a cooling-only room keeps just 夏 times
                    // and a heating-only room just 冬 times.
                    if (room.AirconCalcType == AirconCalcType.暖房時 && calcTime.Season != SeasonType.冬) continue;

                    //負荷保存用変数が未初期化の場合には初期化
                    if (_res == null)
                    {
                        // Because of this lazy creation, the method returns null when every calc
                        // time is skipped, and the IDs and direction are copied only once.
                        _res = new DraftLoadRoomStructure();
                        _res.RoomStructureID = structure.ID;
                        _res.StructureID = structure.StructureID;
                        _res.Direction = structure.Direction;
                    }
                    // Each kept calc time fills its own slot of the shared LoadValue.
                    GetLoadValue(structure, calcTime, _res.LoadValue);
                }
            }
            logger.Info(LogUtility.GetEndLog("roomID:{0}", room.ID));
            return _res;
        }

        /// <summary>
        /// 負荷を取得する
        /// </summary>
        /// <param name="roomStructure">部位情報</param>
        /// <param name="calcTimeInfo">時刻情報</param>
        /// <param name="loadValue">負荷値</param>
        private void GetLoadValue(RoomStructure roomStructure, CalcTimeInfo calcTimeInfo, LoadValue loadValue)
        {
            #region パラメータ整理

            // A null air volume becomes 0.
            decimal _v = roomStructure.AirVolume(calcTimeInfo.Season) ?? 0;
            decimal _dt = document.GetRoomDt(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);
            decimal _dx = document.GetRoomDx(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);

            #endregion

            // Unlike CalcDraftLoadSashAtRoom.GetLoadValue, this path has no IsAirConditioningCalc
            // check and no MinusFilter, and each slot is assigned rather than added to.
            decimal _dtQ = HeatCalcClass.GetDraftLoadSH(_v, _dt, calcTimeInfo.Season);
            decimal _dxQ = HeatCalcClass.GetDraftLoadLH(_v, _dx, calcTimeInfo.Season);

            // At09 to At16 fill the summer slots and 冬 the winter ones. TH is SH plus LH, so 300
            // and 120 give 420.
            switch (calcTimeInfo.CalcTime)
            {
                case CalcTimeType.At09:
                    loadValue.SummerSH.At09 = _dtQ;
                    loadValue.SummerLH.At09 = _dxQ;
                    loadValue.SummerTH.At09 = _dtQ + _dxQ;
                    break;
                case CalcTimeType.At12:
                    loadValue.SummerSH.At12 = _dtQ;
                    loadValue.SummerLH.At12 = _dxQ;
                    loadValue.SummerTH.At12 = _dtQ + _dxQ;
                    break;
                case CalcTimeType.At14:
                    loadValue.SummerSH.At14 = _dtQ;
                    loadValue.SummerLH.At14 = _dxQ;
                    loadValue.SummerTH.At14 = _dtQ + _dxQ;
                    break;
                case CalcTimeType.At16:
                    loadValue.SummerSH.At16 = _dtQ;
                    loadValue.SummerLH.At16 = _dxQ;
                    loadValue.SummerTH.At16 = _dtQ + _dxQ;
                    break;
                case CalcTimeType.冬:
                    loadValue.WinterSH = _dtQ;
                    loadValue.WinterLH = _dxQ;
                    loadValue.WinterTH = _dtQ + _dxQ;
                    break;

            }

        }


        #endregion


    }
}

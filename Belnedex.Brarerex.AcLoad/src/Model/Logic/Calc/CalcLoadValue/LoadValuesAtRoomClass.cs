/*
 * Computes the per-room air-conditioning load tables of an AlmDocument and stores them in
 * document.RoomLoads. Calc takes either one room or all rooms and handles them in ViewOrder. For
 * each room it builds a RoomLoad by handing the document, the room and this instance to separate
 * calculators for structures, lighting, people, other loads, drafts, outdoor air and per-category
 * totals. Those calculators call back into the public query methods here (Walls, Glasses,
 * Lighting, SashDrafts, IsLoadZone and so on). The query methods read the fields room, roomLoad
 * and sumLoad, which Calc resets for every room, so they only give meaningful results while Calc
 * is working on that room. AddLoad sums into the shared sumLoad, so the order of steps in Calc
 * decides which parts end up in which total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Brarerex.AcLoad;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Common.Constant;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Logic;
using Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 室取得各種用クラス
    /// </summary>
    public class LoadValuesAtRoomClass
    {
        #region フィールド

        /// <summary>
        /// Source of rooms, zones, draft volumes and wall directions, and the owner of the
        /// RoomLoads output list; only the two-argument constructor sets it, so Calc needs that
        /// constructor.
        /// </summary>
        private AlmDocument document;
        /// <summary>
        /// Room currently being calculated; Calc sets it at the top of each iteration, and
        /// IsAirConditioningCalc, MinusFilter, IsLoadZone and GetCoefficient all read it.
        /// </summary>
        private Room room;
        /// <summary>
        /// Result object for the current room; Walls, Glasses, Lighting, Human, Other, SashDrafts
        /// and FreshAir read from it, so the lists and values they read must already be filled when
        /// a calculator calls them.
        /// </summary>
        private RoomLoad roomLoad;
        /// <summary>
        /// Running total that the one-argument AddLoad adds into. Calc uses it twice per room:
        /// first for the indoor subtotal, then for a fresh object that sums the per-category
        /// totals. The field is reassigned rather than cleared, so the subtotal already stored
        /// keeps its values.
        /// </summary>
        private LoadValue sumLoad;

        /// <summary>室温条件(冷房)</summary>
        private ETDRoomTempType etdRoomTempType;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>コンストラクタ</summary>
        public LoadValuesAtRoomClass()
        {
        }

        /// <summary>コンストラクタ</summary>
        /// <param name="document">AlmDocument</param>
        /// <param name="type">室温条件(冷房)</param>
        public LoadValuesAtRoomClass(AlmDocument document, ETDRoomTempType type)
        {
            // The parameterless constructor leaves this null and the ETD type at its default, so
            // only this overload prepares the instance for Calc.
            this.document = document;
            this.etdRoomTempType = type;
        }

        #endregion コンストラクタ

        #region メソッド

        /// <summary>室取得値（ロガー）</summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>室取得値の計算を実施
        /// </summary>
        /// <param name="roomID">室ID</param>
        public void Calc(int? roomID = null)
        {
            // roomID is logged as given, so a full run logs it as null.
            logger.Info(LogUtility.GetStartLog("roomID:{0}", roomID));

            // Filled from one of two sources below; either way each room in it is recalculated
            // from scratch.
            List<Room> roomList = new List<Room>();

            // With an ID, only that room's old RoomLoad entries are removed and the other rooms'
            // results stay. Without one, the whole list is replaced. In both cases the new result
            // is appended later without duplicating an old one.
            if (roomID != null)
            {
                // 引数指定あり

                // --指定した室削除
                document.RoomLoads.RemoveAll(x => x.RoomID == roomID.Value);

                // A single-room run always has exactly one entry here, whatever ReadRoom returns
                // for that ID.
                roomList.Add(document.ReadRoom(roomID.Value));
            }
            else
            {
                // 引数指定なし

                document.RoomLoads = new List<RoomLoad>();
                // A copy of the document's room list, so later appends to RoomLoads and the
                // ordering below work on their own list.
                roomList = new List<Room>(document.Rooms);
            }

            // 室データの順序でループ
            foreach (Room item in roomList.OrderBy(x => x.ViewOrder))
            {
                // Must be assigned before GetLoadZones and the calculators run, because they reach
                // the room through this field and the callbacks.
                room = item;

                // The cast assumes every Room here is a RoomEntity; any other Room subtype throws
                // InvalidCastException at this line.
                roomLoad = new RoomLoad(room.ID, ((RoomEntity)room).Area);

                // Computed once per room and reused by both the draft loop and the per-category
                // loop, so both loops see the same zones in the same order.
                List<LoadTotalInfo> loadLoadZones = GetLoadZones();

                //  # 集計項目の計算
                sumLoad = new LoadValue();

                // # 構造体での直接負荷
                new CalcStructureLoadAtRoom_c(document,
                                              item,
                                              roomLoad,
                                              sumLoad,
                                              etdRoomTempType,
                                              this).Calc();

                // # 照明の計算
                roomLoad.LoadTotal.LightingLoad = new CalcLightingLoadAtRoom(
                    document,
                    room,
                    this).Calc();
                // Lighting, human, other and draft loads go into sumLoad here; the structure
                // calculator above is given sumLoad directly instead.
                AddLoad(roomLoad.LoadTotal.LightingLoad);

                // # 人体の計算
                roomLoad.LoadTotal.HumanLoad = new CalcHumanLoadAtRoom(
                    document,
                    room,
                    this).Calc();
                AddLoad(roomLoad.LoadTotal.HumanLoad);

                // # その他の計算
                roomLoad.LoadTotal.OtherLoad = new CalcOtherLoadAtRoom(
                    document,
                    room,
                    this).Calc();
                // OtherLoad wraps a LoadValue, so only its LoadValue part goes into the subtotal.
                AddLoad(roomLoad.LoadTotal.OtherLoad.LoadValue);

                // # すきま風の計算
                foreach (var zone in loadLoadZones)
                {
                    // Each zone yields at most one DraftLoadSash, tagged with the zone; SashDrafts
                    // later selects them by the zone's LoadTotal.
                    switch (zone.LoadTotal)
                    {
                        // The four aggregate categories always get a draft entry, even when the
                        // room has no draft volume.
                        case LoadTotalType.合計:
                        case LoadTotalType.外部屋根:
                        case LoadTotalType.外部合計:
                        case LoadTotalType.内部屋根:
                            {
                                DraftLoadSash draftLoadSash = new CalcDraftLoadSashAtRoom(
                                    document,
                                    room,
                                    room.RoomStructures,
                                    zone,
                                    this).Calc();
                                roomLoad.LoadTotal.DraftLoadSash.Add(draftLoadSash);
                                AddLoad(draftLoadSash.LoadValue);
                            }
                            break;
                        // Window categories get no draft entry, so SashDrafts returns an empty
                        // list for them.
                        case LoadTotalType.窓:
                            break;
                        // Directional categories get an entry only if the summer or mid-season
                        // draft volume for that direction is non-zero; a direction with zero in
                        // both seasons gets no entry and adds nothing to the subtotal.
                        default:
                            //方位別集計は「すきま風のある方位」のときのみ

                            if (document.GetDraftSashWindVolume(room.RoomStructures,
                                                                SeasonType.夏期,
                                                                zone.Direction,
                                                                false) != 0
                                || document.GetDraftSashWindVolume(room.RoomStructures,
                                                                SeasonType.中間期,
                                                                zone.Direction,
                                                                false) != 0)
                            {
                                DraftLoadSash draftLoadSash = new CalcDraftLoadSashAtRoom(
                                    document,
                                    room,
                                    room.RoomStructures,
                                    zone,
                                    this).Calc();
                                roomLoad.LoadTotal.DraftLoadSash.Add(draftLoadSash);
                                AddLoad(draftLoadSash.LoadValue);
                            }

                            break;
                    }
                }

                //  # 小計
                MinusFilter(sumLoad);
                // MinusFilter changes sumLoad in place, so the stored subtotal is the filtered one
                // and its null entries stay null.
                roomLoad.LoadTotal.IndoorLoadSubtotal = sumLoad;

                // #冷暖房負荷補正係数(バラコン適用)
                roomLoad.LoadTotal.Coefficient = new LoadValue();

                // Both coefficients are a margin times a factor, rounded to two places. For
                // example, 1.1 × 1.05 = 1.155 becomes 1.16 with AwayFromZero rounding.
                decimal SummerCoef = GetCoefficient(SeasonType.夏期);
                // The mid-season coefficient is written into the Winter fields, matching how the
                // rest of this class stores mid-season values as Winter*.
                decimal WinterCoef = GetCoefficient(SeasonType.中間期);

                // One summer coefficient fills all four calculation times; only sensible heat gets
                // a coefficient here, and the LH/TH fields keep the defaults of a new LoadValue.
                roomLoad.LoadTotal.Coefficient.SummerSH.At09 = SummerCoef;
                roomLoad.LoadTotal.Coefficient.SummerSH.At12 = SummerCoef;
                roomLoad.LoadTotal.Coefficient.SummerSH.At14 = SummerCoef;
                roomLoad.LoadTotal.Coefficient.SummerSH.At16 = SummerCoef;
                // The mid-season coefficient goes only into WinterSH.
                roomLoad.LoadTotal.Coefficient.WinterSH = WinterCoef;

                // # 外気熱取得（向きごとのものはない）
                roomLoad.LoadTotal.OutdoorAirLoad = new CalcOutdoorAirLoadAtRoom(
                   document,
                   room,
                   this).Calc();

                // # 向き別集計
                sumLoad = new LoadValue();
                // Second pass over the same zones. Each category result is stored in LoadCategory
                // and its IndoorLoadTotal is added to the fresh sumLoad, giving the room's indoor
                // total.
                foreach (var zone in loadLoadZones)
                {
                    // Built after the subtotal, the coefficient and the outdoor air load, so the
                    // category calculator can read them back through this instance.
                    RoomLoadByCategory roomLoadCategory = new CalcLoadTotalAtRoom(
                          document,
                          room,
                          zone,
                          this).Calc();
                    roomLoad.LoadCategory.Add(roomLoadCategory);
                    AddLoad(roomLoadCategory.LoadValue.IndoorLoadTotal);
                }
                // Assigned after the loop, when sumLoad holds the sum of all category totals.
                roomLoad.LoadTotal.IndoorLoadTotal = sumLoad;

                // #室負荷（機器トレース）を計算
                roomLoad.LoadTotal.LoadTotal = CalcLoadTotalValue(roomLoad.LoadTotal.IndoorLoadTotal,
                                                                  roomLoad.LoadTotal.OutdoorAirLoad);

                //ピーク負荷開始の時間を決める
                setPeakTime();

                // Appended only after setPeakTime, so every stored RoomLoad already has its peak
                // data.
                document.RoomLoads.Add(roomLoad);     //室負荷集計表データベースに格納

                // Sits inside the loop, so a full run writes one end log per room, each showing
                // the roomID argument rather than the current room's ID.
                logger.Info(LogUtility.GetEndLog("roomID:{0}", roomID));
            }
        }

        /// <summary>
        /// 空調の場合の計算が可能か判定処理を実行
        /// </summary>
        /// <param name="aircon">引数</param>
        /// <returns></returns>
        public bool IsAirConditioningCalc(AirconType aircon)
        {
            // Any AirconCalcType not handled below leaves this false, so that room is not
            // calculated for either aircon type.
            bool blnReturn = false;

            // Reads the current room field, so this is only valid while Calc has a room set.
            switch (room.AirconCalcType)
            {
                case AirconCalcType.空調計算両方:
                    blnReturn = true;
                    break;

                case AirconCalcType.空調方式のみ計算対象:
                    blnReturn = (aircon == AirconType.空調);
                    break;

                case AirconCalcType.換気方式のみ計算対象:
                    blnReturn = (aircon == AirconType.換気);
                    break;
            }

            return blnReturn;
        }

        /// <summary>
        /// フィルタ処理を行う
        /// </summary>
        /// <param name="loadValue">引数</param>
        public void MinusFilter(LoadValue loadValue)
        {
            //~夏期~
            //#空調用

            if (loadValue.SummerSH.At09 != null)
            {
                // Each non-null value is replaced by the room's filtered value; null entries are
                // left as they are. Summer values use the 空調 setting.
                loadValue.SummerSH.At09 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerSH.At09);
            }

            if (loadValue.SummerSH.At12 != null)
            {
                loadValue.SummerSH.At12 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerSH.At12);
            }

            if (loadValue.SummerSH.At14 != null)
            {
                loadValue.SummerSH.At14 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerSH.At14);
            }

            if (loadValue.SummerSH.At16 != null)
            {
                loadValue.SummerSH.At16 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerSH.At16);
            }

            if (loadValue.SummerLH.At09 != null)
            {
                loadValue.SummerLH.At09 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerLH.At09);
            }

            if (loadValue.SummerLH.At12 != null)
            {
                loadValue.SummerLH.At12 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerLH.At12);
            }

            if (loadValue.SummerLH.At14 != null)
            {
                loadValue.SummerLH.At14 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerLH.At14);
            }

            if (loadValue.SummerLH.At16 != null)
            {
                loadValue.SummerLH.At16 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerLH.At16);
            }

            if (loadValue.SummerTH.At09 != null)
            {
                loadValue.SummerTH.At09 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerTH.At09);
            }

            if (loadValue.SummerTH.At12 != null)
            {
                loadValue.SummerTH.At12 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerTH.At12);
            }

            if (loadValue.SummerTH.At14 != null)
            {
                loadValue.SummerTH.At14 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerTH.At14);
            }

            if (loadValue.SummerTH.At16 != null)
            {
                loadValue.SummerTH.At16 = room.MinusFilter(AirconType.空調, (decimal)loadValue.SummerTH.At16);
            }

            //~中間期~
            //#換気用
            if (loadValue.WinterSH != null)
            {
                // Mid-season values use the 換気 setting instead of 空調.
                loadValue.WinterSH = room.MinusFilter(AirconType.換気, (decimal)loadValue.WinterSH);
            }

            if (loadValue.WinterLH != null)
            {
                loadValue.WinterLH = room.MinusFilter(AirconType.換気, (decimal)loadValue.WinterLH);
            }

            if (loadValue.WinterTH != null)
            {
                loadValue.WinterTH = room.MinusFilter(AirconType.換気, (decimal)loadValue.WinterTH);
            }
        }

        /// <summary>指定されたLoadTotalInfoの情報を格納するLoadZoneが、roomで集計対象かを返す。
        /// </summary>
        /// <param name="loadTotalInfo">ゾーンデータ</param>
        /// <returns>指定されたLoadTotalInfoの情報を格納するLoadZoneが、roomで集計対象かを返す</returns>
        public bool IsLoadZone(LoadTotalInfo? loadTotalInfo)
        {
            // A null input is not an error; ItemByDirectionID returns null when it finds no
            // matching category, and this turns that into "not a target zone".
            if (loadTotalInfo == null)
            {
                return false;
            }

            LoadTotalInfo totalInfo = loadTotalInfo.Value;

            //--ゾーンを取得
            Zone wkZone = document.ReadZone(room.ZoneID);

            // Matches the category against the zone's RoomLoadTotalCategory: 合計→合計, 外部屋根→方位別,
            // 外部合計→内外, 内部屋根→方位別内外, 窓→内外 or 方位別内外.
            switch (totalInfo.LoadTotal)
            {
                case LoadTotalType.合計:
                    if (wkZone.RoomLoadTotalCategory == RoomLoadTotalType.合計)
                    {
                        return true;
                    }
                    break;

                case LoadTotalType.外部屋根:
                    if (wkZone.RoomLoadTotalCategory == RoomLoadTotalType.方位別)
                    {
                        return true;
                    }
                    break;

                case LoadTotalType.外部合計:
                    if (wkZone.RoomLoadTotalCategory == RoomLoadTotalType.内外)
                    {
                        return true;
                    }
                    break;

                case LoadTotalType.内部屋根:
                    if (wkZone.RoomLoadTotalCategory == RoomLoadTotalType.方位別内外)
                    {
                        return true;
                    }
                    break;

                case LoadTotalType.窓:
                    if (wkZone.RoomLoadTotalCategory == RoomLoadTotalType.内外 || wkZone.RoomLoadTotalCategory == RoomLoadTotalType.方位別内外)
                    {
                        return true;
                    }
                    break;

                default:
                    // Directional categories are recognised by enum range, so this relies on
                    // 方位別集計N through 方位別集計NNW being contiguous in LoadTotalType.
                    if (totalInfo.LoadTotal >= LoadTotalType.方位別集計N && totalInfo.LoadTotal <= LoadTotalType.方位別集計NNW)
                    {
                        //  ' 外部負荷があるか
                        if (wkZone.RoomLoadTotalCategory == RoomLoadTotalType.方位別 || wkZone.RoomLoadTotalCategory == RoomLoadTotalType.方位別内外)
                        {
                            // All three checks must pass: the zone is split by direction, the zone
                            // totals this direction, and the room has a wall facing it.
                            if (wkZone.OtherTotalDirection(totalInfo.Direction) == true)
                            {
                                //    #室はRoom.ZoneIDの方位別集計に属しているか
                                if (document.IsRoomWallDirection(room.RoomStructures, totalInfo.Direction, true))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;
            }

            return false;
        }

        /// <summary>Roomが所属するZoneの集計に該当するLoadTotalInfo（引数でフィルターした）をすべて返す。
        /// </summary>
        /// <returns>Roomが所属するZoneの集計に該当するLoadTotalInfo（引数でフィルターした）をすべて返す</returns>
        public List<LoadTotalInfo> GetLoadZones()
        {
            // Result order follows LoadTotals.Values; Calc's draft and category loops process
            // zones in that order.
            List<LoadTotalInfo> loadTotalInfos = new List<LoadTotalInfo>();

            foreach (var wkLoadTotal in LoadTotals.Values)
            {
                // Each candidate costs a ReadZone lookup inside IsLoadZone.
                if (IsLoadZone(wkLoadTotal) == true)
                {
                    loadTotalInfos.Add(wkLoadTotal);
                }
            }

            return loadTotalInfos;
        }

        /// <summary>
        ///  方位別集計部分を求める.self.idは、私が所属するZoneの番号。
        /// </summary>
        /// <param name="direction">DirectionID</param>
        /// <param name="innerLoadOnlyFlg">内部負荷のみ判定すればよい場合はTrue</param>
        /// <returns></returns>
        public LoadTotalInfo? ItemByDirectionID(
            DirectionTypes direction,
            bool innerLoadOnlyFlg = false)
        {
            // Maps a direction to the category it is totalled under. Roof and loft go to 内部屋根 or
            // 外部屋根 depending on the flag; every other direction goes to a directional category.
            LoadTotalType seekFor;
            switch (direction)
            {
                case DirectionTypes.屋根:
                case DirectionTypes.ロフト:
                    if (innerLoadOnlyFlg == true)
                    {
                        seekFor = LoadTotalType.内部屋根;
                    }
                    else
                    {
                        seekFor = LoadTotalType.外部屋根;
                    }
                    break;
                default:
                    // Index arithmetic between two enums: a direction k steps after 北 maps to the
                    // category k steps after 方位別集計N. This needs both enums to list directions in
                    // the same order.
                    seekFor = LoadTotalType.方位別集計N + ((int)direction - (int)DirectionTypes.北);
                    break;
            }

            foreach (LoadTotalInfo item in LoadTotals.Values)
            {
                if (item.LoadTotal == seekFor)
                {
                    return item;
                }
            }

            // Null when LoadTotals has no entry for the computed category; IsLoadZone treats null
            // as false.
            return null;
        }

        /// <summary>指定したiSum(LoadTotalInfo)に、壁で対応するStructureLoadを集めたリストを返す.
        /// </summary>
        /// <param name="loadTotalInfo">classのLoadTotals.(Item)とかで取得できる</param>
        /// <returns>指定したiSum(LoadTotalInfo)に、壁で対応するStructureLoadを集めたリスト、ゾーンIDをもつオブジェクトが返される。</returns>
        public List<StructureLoad> Walls(LoadTotalInfo loadTotalInfo)
        {
            // Selects this room's structure loads for one category. 合計 and 外部合計 take every item.
            // The roof categories take every item except outer components whose direction already
            // has its own directional total. 窓 takes none. Directional categories take only outer
            // components that face the same direction.
            List<StructureLoad> loadStructures = new List<StructureLoad>();

            foreach (StructureLoad item in roomLoad.LoadTotal.StructureLoad)
            {
                switch (loadTotalInfo.LoadTotal)
                {
                    case LoadTotalType.合計:
                    case LoadTotalType.外部合計:
                        loadStructures.Add(item);
                        break;
                    case LoadTotalType.内部屋根:
                    case LoadTotalType.外部屋根:
                        switch (item.StructureTypeID)
                        {
                            case ComponentTypes.外壁:
                            case ComponentTypes.屋根:
                            case ComponentTypes.ロフト:
                            case ComponentTypes.建具:
                                // Only compass directions can have a directional total; roof-like
                                // or other directions outside this range always stay in the roof
                                // category.
                                if (item.Direction >= DirectionTypes.北 && item.Direction <= DirectionTypes.北北西)
                                {
                                    // The empty branch leaves the item out, because the
                                    // directional total already carries it; this keeps the same
                                    // wall from being counted in both.
                                    if (IsLoadZone(ItemByDirectionID(item.Direction, loadTotalInfo.LoadTotal == LoadTotalType.内部屋根)) == true)
                                    {
                                        //--集計対象
                                    }
                                    else
                                    {
                                        loadStructures.Add(item);
                                    }
                                }
                                else
                                {
                                    loadStructures.Add(item);
                                }
                                break;
                            default:
                                // Component types other than the four outer ones are always kept
                                // in the roof categories.
                                loadStructures.Add(item);
                                break;
                        }
                        break;
                    case LoadTotalType.窓:
                        break;
                    default:
                        // In directional categories, component types other than the four outer
                        // ones are dropped, unlike in the roof branch above.
                        switch (item.StructureTypeID)
                        {
                            case ComponentTypes.外壁:
                            case ComponentTypes.屋根:
                            case ComponentTypes.ロフト:
                            case ComponentTypes.建具:

                                //        '--'壁か屋根
                                if (item.Direction == loadTotalInfo.Direction)
                                {
                                    loadStructures.Add(item);
                                }
                                break;
                        }
                        break;
                }
            }
            return loadStructures;
        }

        /// <summary>指定したiSum(LoadTotalInfo)に、窓で対応するGlassSurfaceLoadを集めたリスト
        ///   （同じシート内のIテーブルから処理）を返す.
        /// </summary>
        /// <param name="loadTotalInfo">classのLoadTotals.(Item)とかで取得できる</param>
        /// <returns>指定したiSum(LoadTotalInfo)に、窓で対応するGlassSurfaceLoadを集めたリスト</returns>
        public List<GlassSurfaceLoad> Glasses(LoadTotalInfo loadTotalInfo)
        {
            // Same selection as Walls but for glass loads and without a component-type filter.
            // Directional categories match only glass facing their direction.
            List<GlassSurfaceLoad> loadGlasses = new List<GlassSurfaceLoad>();

            foreach (GlassSurfaceLoad glassSurfaceLoad in roomLoad.LoadTotal.GlassSurfaceLoad)
            {
                switch (loadTotalInfo.LoadTotal)
                {
                    case LoadTotalType.合計:
                    //'外部合計
                    case LoadTotalType.外部合計:
                        loadGlasses.Add(glassSurfaceLoad);
                        break;
                    case LoadTotalType.外部屋根:
                    case LoadTotalType.内部屋根:
                        // Glass whose direction already has its own directional total is excluded
                        // from the roof categories; all other glass stays in them.
                        if (glassSurfaceLoad.Direction >= DirectionTypes.北 && glassSurfaceLoad.Direction <= DirectionTypes.北北西)
                        {
                            if (IsLoadZone(
                                ItemByDirectionID(glassSurfaceLoad.Direction, loadTotalInfo.LoadTotal == LoadTotalType.内部屋根))) { }
                            else
                            {
                                loadGlasses.Add(glassSurfaceLoad);
                            }
                        }
                        else
                        {
                            loadGlasses.Add(glassSurfaceLoad);
                        }
                        break;
                    default:
                        //'各方位
                        if (loadTotalInfo.LoadTotal >= LoadTotalType.方位別集計N && loadTotalInfo.LoadTotal <= LoadTotalType.方位別集計NNW)
                        {
                            if (glassSurfaceLoad.Direction == loadTotalInfo.Direction)
                            {
                                loadGlasses.Add(glassSurfaceLoad);
                            }
                        }
                        break;
                }
            }

            return loadGlasses;
        }

        /// <summary>
        /// 照明を求める.selfはi番目をとるRoomLoadクラスインスタンス。iSumは反復子がLoadTotalInfoデータ
        /// </summary>
        /// <param name="loadTotalInfo">LoadTotalInfoデータ</param>
        /// <returns>照明（LoadValueクラスで返される）</returns>
        public LoadValue Lighting(LoadTotalInfo loadTotalInfo)
        {
            // Lighting belongs only to the four aggregate categories; every other category gets an
            // empty LoadValue, so room lighting is counted once and not per direction.
            switch (loadTotalInfo.LoadTotal)
            {
                case LoadTotalType.合計:
                case LoadTotalType.内部屋根:
                case LoadTotalType.外部屋根:
                case LoadTotalType.外部合計:
                    return roomLoad.LoadTotal.LightingLoad;
                default:
                    return new LoadValue();
            }
        }

        /// <summary>人体を求める.self.idは、私が所属するZoneの番号。iSumは、室負荷集計表（roomload）を集計するためのLoadTotalInfo
        /// </summary>
        /// <param name="loadTotalInfo">LoadTotalInfoデータ</param>
        /// <returns>人体</returns>
        public LoadValue Human(LoadTotalInfo loadTotalInfo)
        {
            // Same rule as Lighting: the room's people load appears only under the aggregate
            // categories.
            switch (loadTotalInfo.LoadTotal)
            {
                case LoadTotalType.合計:
                case LoadTotalType.内部屋根:
                case LoadTotalType.外部屋根:
                case LoadTotalType.外部合計:
                    return roomLoad.LoadTotal.HumanLoad;
                default:
                    return new LoadValue();
            }
        }

        /// <summary>その他を求める.self.idは、私が所属するZoneの番号。iSumは、室負荷集計表（roomload）を集計するためのLoadTotalInfo
        /// </summary>
        /// <param name="loadTotalInfo">LoadTotalInfoデータ</param>
        /// <returns>その他</returns>
        public OtherLoad Other(LoadTotalInfo loadTotalInfo)
        {
            // Starts empty so non-aggregate categories get a blank OtherLoad instead of null.
            OtherLoad other = new OtherLoad();

            switch (loadTotalInfo.LoadTotal)
            {
                case LoadTotalType.合計:
                case LoadTotalType.内部屋根:
                case LoadTotalType.外部屋根:
                case LoadTotalType.外部合計:
                    other = roomLoad.LoadTotal.OtherLoad;
                    break;
            }
            return other;
        }

        /// <summary>すきま風を求める.self.idは、私が所属するZoneの番号。
        /// iSumは、室負荷集計表（roomload）を集計するためのLoadTotalInfo.DraftSashDataを返す
        /// 1つのroadload.clssのインスタンス取得に対して、第2引数のループにより、
        /// 一つのloadtotalinfoに該当するdrsashdataが返される。
        /// </summary>
        /// <param name="loadTotalInfo">classのLoadTotals.(Item)とかで取得できる</param>
        /// <returns>すきま風</returns>
        public List<DraftLoadSash> SashDrafts(LoadTotalInfo loadTotalInfo)
        {
            // Returns the entries Calc created for this exact category. A directional category
            // whose draft volumes were zero in both seasons gets an empty list.
            List<DraftLoadSash>  drafts = new List<DraftLoadSash>();

            foreach (DraftLoadSash draftLoadSash in roomLoad.LoadTotal.DraftLoadSash)
            {
                if (draftLoadSash.LoadTotalCategory == loadTotalInfo.LoadTotal)
                {
                    drafts.Add(draftLoadSash);
                }
            }
            return drafts;
        }

        /// <summary>外気熱取得を求めるLoadTotalInfoは、実際には(1)合計と（2）外部屋根の場合の2種のみだが説明上すべて記している
        /// </summary>
        /// <param name="loadTotalInfo">classのLoadTotals.(Item)とかで取得できる</param>
        /// <returns>外気熱取得</returns>
        public LoadValue FreshAir(LoadTotalInfo loadTotalInfo)
        {
            // Unlike Lighting and Human, outdoor air is returned for 合計, 外部屋根 and 窓, and not for
            // 外部合計 or 内部屋根.
            switch (loadTotalInfo.LoadTotal)
            {
                case LoadTotalType.合計:
                case LoadTotalType.外部屋根:
                case LoadTotalType.窓:
                    return roomLoad.LoadTotal.OutdoorAirLoad;
                default:
                    return new LoadValue();
            }
        }

        /// <summary>負荷値加算（９時～１６時の各計算時刻を加算）
        /// </summary>
        /// <param name="addValue">負荷値</param>
        public void AddLoad(LoadValue addValue)
        {
            // Adds into the sumLoad field, so the result depends on which accumulator Calc has
            // assigned at that moment.
            this.AddLoad(sumLoad, addValue);
        }

        /// <summary>負荷値加算（９時～１６時の各計算時刻を加算）
        /// </summary>
        /// <param name="resultValue">加算結果格納変数（参照アドレス）</param>
        /// <param name="addValue">負荷値</param>
        public void AddLoad(LoadValue resultValue, LoadValue addValue)
        {
            // Adds field by field for summer SH/LH/TH at 9, 12, 14 and 16 and the three mid-season
            // values, 15 in all, writing into resultValue in place.
            resultValue.SummerSH.At09 = CalcUtility.AddValue(resultValue.SummerSH.At09, addValue.SummerSH.At09);
            resultValue.SummerSH.At12 = CalcUtility.AddValue(resultValue.SummerSH.At12, addValue.SummerSH.At12);
            resultValue.SummerSH.At14 = CalcUtility.AddValue(resultValue.SummerSH.At14, addValue.SummerSH.At14);
            resultValue.SummerSH.At16 = CalcUtility.AddValue(resultValue.SummerSH.At16, addValue.SummerSH.At16);
            resultValue.SummerLH.At09 = CalcUtility.AddValue(resultValue.SummerLH.At09, addValue.SummerLH.At09);
            resultValue.SummerLH.At12 = CalcUtility.AddValue(resultValue.SummerLH.At12, addValue.SummerLH.At12);
            resultValue.SummerLH.At14 = CalcUtility.AddValue(resultValue.SummerLH.At14, addValue.SummerLH.At14);
            resultValue.SummerLH.At16 = CalcUtility.AddValue(resultValue.SummerLH.At16, addValue.SummerLH.At16);
            resultValue.SummerTH.At09 = CalcUtility.AddValue(resultValue.SummerTH.At09, addValue.SummerTH.At09);
            resultValue.SummerTH.At12 = CalcUtility.AddValue(resultValue.SummerTH.At12, addValue.SummerTH.At12);
            resultValue.SummerTH.At14 = CalcUtility.AddValue(resultValue.SummerTH.At14, addValue.SummerTH.At14);
            resultValue.SummerTH.At16 = CalcUtility.AddValue(resultValue.SummerTH.At16, addValue.SummerTH.At16);
            resultValue.WinterSH = CalcUtility.AddValue(resultValue.WinterSH, addValue.WinterSH);
            resultValue.WinterLH = CalcUtility.AddValue(resultValue.WinterLH, addValue.WinterLH);
            resultValue.WinterTH = CalcUtility.AddValue(resultValue.WinterTH, addValue.WinterTH);
        }

        /// <summary>
        /// 冷暖房負荷補正係数取得（集計最大値で使用）
        /// </summary>
        /// <param name="season">季節（夏期その他期）</param>
        /// <returns>冷暖房負荷補正係数</returns>
        public decimal GetCoefficient(SeasonType season)
        {
            // Summer combines the 空調 margin with the summer factor. Any other season combines the
            // 換気 margin with the intermittent-operation factor.
            decimal stdM;
            decimal tmp;

            if (season == SeasonType.夏期)
            {
                // Margin and factor are converted with ConvertUtility.ToDecimal before they are
                // multiplied.
                stdM = ConvertUtility.ToDecimal(room.SHLoadCorrectionCoefMargin(AirconType.空調));
                tmp = ConvertUtility.ToDecimal(room.SHLoadCorrectionCoefSummerFun);

                //#四捨五入を使用
                return Math.Round(stdM * tmp, 2, MidpointRounding.AwayFromZero);
            }

            stdM = ConvertUtility.ToDecimal(room.SHLoadCorrectionCoefMargin(AirconType.換気));
            tmp = ConvertUtility.ToDecimal(room.SHLoadCorrectionCoefIntermittent(AirconType.換気));
            // Rounded to two decimals the same way as the summer branch; for example, 1.05 × 1.1 =
            // 1.155 gives 1.16.
            return Math.Round(stdM * tmp, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 負荷合計値計算
        /// </summary>
        /// <param name="LoadIndoorTotal">室内負荷値</param>
        /// <param name="LoadFreshAir">外気負荷値</param>
        /// <returns>集計値</returns>
        public LoadValue CalcLoadTotalValue(LoadValue LoadIndoorTotal, LoadValue LoadFreshAir)
        {
            // Builds a new LoadValue as indoor plus outdoor for all twelve summer values, but for
            // mid-season only WinterTH. WinterSH and WinterLH stay as a new LoadValue leaves them.
            LoadValue data = new LoadValue()
            {
                SummerSH =
                {
                    At09 = CalcUtility.AddValue(LoadIndoorTotal.SummerSH.At09, LoadFreshAir.SummerSH.At09),
                    At12 = CalcUtility.AddValue(LoadIndoorTotal.SummerSH.At12, LoadFreshAir.SummerSH.At12),
                    At14 = CalcUtility.AddValue(LoadIndoorTotal.SummerSH.At14, LoadFreshAir.SummerSH.At14),
                    At16 = CalcUtility.AddValue(LoadIndoorTotal.SummerSH.At16, LoadFreshAir.SummerSH.At16)
                },
                SummerLH =
                {
                    At09 = CalcUtility.AddValue(LoadIndoorTotal.SummerLH.At09, LoadFreshAir.SummerLH.At09),
                    At12 = CalcUtility.AddValue(LoadIndoorTotal.SummerLH.At12, LoadFreshAir.SummerLH.At12),
                    At14 = CalcUtility.AddValue(LoadIndoorTotal.SummerLH.At14, LoadFreshAir.SummerLH.At14),
                    At16 = CalcUtility.AddValue(LoadIndoorTotal.SummerLH.At16, LoadFreshAir.SummerLH.At16)
                },
                SummerTH =
                {
                    At09 = CalcUtility.AddValue(LoadIndoorTotal.SummerTH.At09, LoadFreshAir.SummerTH.At09),
                    At12 = CalcUtility.AddValue(LoadIndoorTotal.SummerTH.At12, LoadFreshAir.SummerTH.At12),
                    At14 = CalcUtility.AddValue(LoadIndoorTotal.SummerTH.At14, LoadFreshAir.SummerTH.At14),
                    At16 = CalcUtility.AddValue(LoadIndoorTotal.SummerTH.At16, LoadFreshAir.SummerTH.At16)
                },
                WinterTH = CalcUtility.AddValue(LoadIndoorTotal.WinterTH, LoadFreshAir.WinterTH)
            };

            // Neither input is changed; Calc stores this result as roomLoad.LoadTotal.LoadTotal.
            return data;
        }

        /// <summary>ピーク負荷開始の時間を決める
        /// </summary>
        private void setPeakTime()
        {
            //--1.集計対象となる時刻データを選定
            CalcTimeType resultTime = roomLoad.LoadTotal.LoadTotal.SummerTHMaxTime();

            //--2.各集計値にピーク時刻を設定
            roomLoad.LoadTotal.StructureLoadTotal.SetPeak(resultTime);
            // The same peak time from the room total is applied to every aggregate, so all
            // displayed tables show the same time column even if a part peaks at a different time.
            roomLoad.LoadTotal.GlassSurfaceLoadTotal.SetPeak(resultTime);
            roomLoad.LoadTotal.IndoorLoadSubtotal.SetPeak(resultTime);
            roomLoad.LoadTotal.IndoorLoadTotal.SetPeak(resultTime);
            roomLoad.LoadTotal.OutdoorAirLoad.SetPeak(resultTime);
            // Requires LoadTotal and the other aggregates to be non-null, which is why Calc calls
            // this only after CalcLoadTotalValue.
            roomLoad.LoadTotal.LoadTotal.SetPeak(resultTime);

            //--3.最大値の表示開始の時間を、負荷値が最大な時間帯から決める
            switch (resultTime)
            {
                // Maps the chosen time type to an hour. For example, SummerTHAt14 gives PeakTime
                // 14.
                case CalcTimeType.SummerTHAt09:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = 9;
                    break;
                case CalcTimeType.SummerTHAt12:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = 12;
                    break;
                case CalcTimeType.SummerTHAt14:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = 14;
                    break;
                case CalcTimeType.SummerTHAt16:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = 16;
                    break;
                default:
                    // Any other time type, including one that is not a summer total-heat time,
                    // leaves PeakTime null.
                    roomLoad.LoadTotal.LoadTotal.PeakTime = null;
                    break;
            }
        }

        #endregion メソッド

    }
}

/*
 * Computes the heating and cooling load of each room in an AlmDocument and stores one RoomLoad per
 * room in document.RoomLoads, either refreshing a single room or rebuilding the whole list. Calc
 * walks the rooms in ViewOrder. For each room it sets the room, roomLoad and sumLoad fields, then
 * runs a fixed sequence of per-room calculators, each handed this instance. The public query
 * methods (IsLoadZone, Walls, Glasses, Lighting, Human, Other, SashDrafts, FreshAir, AddLoad) read
 * those fields, so they answer for the room in progress. sumLoad is reused: first for the indoor
 * subtotal, then reset for the category totals.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using static Belnedex.Brarerex.AcLoad7.Common.Constant;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;

using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// Holds the working state of one room's calculation at a time; one instance serves every room
    /// of a Calc call, so its room, roomLoad and sumLoad fields are overwritten at the start of
    /// each room.
    /// </summary>
    public class LoadValuesAtRoomClass
    {
        /// <summary>
        /// One static logger for the class, named after the declaring type through reflection; Calc
        /// writes a start and an end entry with the number of rooms.
        /// </summary>
        static AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>ドキュメントの参照</summary>
        private AlmDocument document;

        /// <summary>部屋の参照</summary>
        private Room room;

        /// <summary>部屋負荷の計算結果</summary>
        private RoomLoad roomLoad;

        /// <summary>室計算ごとの計算テンポラリです</summary>
        private LoadValue sumLoad;

        /// <summary>計算条件を保有します</summary>
        private ETDRoomTempType etdRoomTempType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadValuesAtRoomClass() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">計算対象のドキュメント</param>
        /// <param name="type">計算条件</param>
        public LoadValuesAtRoomClass(AlmDocument document, ETDRoomTempType type)
        {
            // Calc reads document.RoomLoads and document.Rooms, so an instance made with the
            // parameterless constructor has no document and cannot run Calc.
            this.document = document;
            // The condition is used only when Calc builds the structure load calculator.
            this.etdRoomTempType = type;
        }

        /// <summary>
        /// 室の負荷計算を行います
        /// </summary>
        /// <param name="roomID">対象室ID（省略時は全室）</param>
        public void Calc(int? roomID = null)
        {
            List<Room> rooms = new List<Room>();

            // The pattern match on the int? is true only when an ID was given. In that case only
            // that room's earlier RoomLoad entries are removed, so the results of every other room
            // stay in the list.
            if (roomID is int)
            {
                // 室のみ
                document.RoomLoads.RemoveAll(x => x.RoomID == roomID);

                // The single room is read from the document by its ID, and its new result is
                // appended later at the end of RoomLoads.
                rooms.Add(document.ReadRoom((int)roomID));

            }
            else
            {
                // 全室
                document.RoomLoads = new List<RoomLoad>();

                // For all rooms, RoomLoads has just been replaced by an empty list, and the
                // document's rooms are copied into a new list before the loop.
                rooms = new List<Room>(document.Rooms);
            }


            // ************************************
            // 各室の負荷計算を行う
            // ************************************

            logger.LogInformation(LogUtility.GetStartLog("[計算]室負荷({0}室)", rooms.Count));

            // Rooms are processed and appended in ascending ViewOrder. In single-room mode the
            // refreshed entry goes to the end of the existing list rather than back to its old
            // position.
            foreach (Room room in rooms.OrderBy(x => x.ViewOrder))
            {

                // Set this field before GetLoadZones and the calculators run, because IsLoadZone,
                // MinusFilter, GetCoefficient and IsAirConditioningCalc all read this.room.
                this.room = room;

                // Each room gets a new result object. Walls, Glasses, Lighting and the other query
                // methods read from it, so each later step sees the values stored by the earlier
                // ones.
                roomLoad = new RoomLoad(room.ID, room.Area);

                // The categories this room is totalled under are computed once and reused for both
                // the draft loop and the category totals below.
                var loadZones = GetLoadZones();
                // This is a fresh accumulator for the indoor subtotal; the one-argument AddLoad
                // adds into this field.
                sumLoad = new LoadValue();

                // 躯体負荷
                CalcStructureLoadAtRoom_c structureLoad = new CalcStructureLoadAtRoom_c(
                    document, room, roomLoad, sumLoad, etdRoomTempType, this);
                // The structure calculator is handed roomLoad and sumLoad directly. The lighting,
                // human and other loads, by contrast, are stored and added here.
                structureLoad.Calc();

                // 照明負荷

                roomLoad.LoadTotal.LightingLoad = new CalcLightingLoadAtRoom(document, this.room, this).Calc();
                // Each load is stored on the room result before it is added, so Lighting, Human
                // and Other can later hand it back per category.
                AddLoad(roomLoad.LoadTotal.LightingLoad);

                // 人体負荷

                roomLoad.LoadTotal.HumanLoad = new CalcHumanLoadAtRoom(document, this.room, this).Calc();
                // The human load is added into the same subtotal as lighting.
                AddLoad(roomLoad.LoadTotal.HumanLoad);

                // その他負荷

                roomLoad.LoadTotal.OtherLoad = new CalcOtherLoadAtRoom(document, this.room, this).Calc();
                // Other produces an OtherLoad, so only its LoadValue part goes into the subtotal.
                AddLoad(roomLoad.LoadTotal.OtherLoad.LoadValue);

                // 集計
                foreach (LoadTotalInfo loadZone in loadZones)
                {
                    DraftLoadSash roomLoadSash;

                    // Draft loads are computed per selected category and stored in DraftLoadSash,
                    // the list that SashDrafts later filters by LoadTotalCategory.
                    switch (loadZone.LoadTotal)
                    {
                        // These four categories always get a draft load entry when they are
                        // selected.
                        case LoadTotalType.合計:
                        case LoadTotalType.内部_外気:
                        case LoadTotalType.外皮_内部:
                        case LoadTotalType.内部:
                            // 小計 | 外壁 | その他 | 内壁
                            roomLoadSash = new CalcDraftLoadSashAtRoom(document, this.room, this.room.RoomStructures, loadZone, this).Calc();
                            roomLoad.LoadTotal.DraftLoadSash.Add(roomLoadSash);

                            AddLoad(roomLoadSash.LoadValue);
                            break;
                        // The 外気 category gets no draft load entry, so SashDrafts finds none for
                        // it.
                        case LoadTotalType.外気:
                            // 取入れ外気は対象外
                            break;
                        // Any other category, such as the direction categories 外皮N to 外皮NNW, gets
                        // an entry only when the document reports a nonzero draft wind volume for
                        // its direction in summer or winter. A direction with 0 in both seasons
                        // adds nothing.
                        default:
                            if((document.GetDraftSashWindVolume(this.room.RoomStructures, SeasonType.夏期, loadZone.Direction, false) != 0M) ||
                                (document.GetDraftSashWindVolume(this.room.RoomStructures, SeasonType.冬期, loadZone.Direction, false) != 0M))
                            {
                                //外壁や内壁じゃなくても、隙間風の数があるなら計上する
                                roomLoadSash = new CalcDraftLoadSashAtRoom(document, this.room, this.room.RoomStructures, loadZone, this).Calc();
                                roomLoad.LoadTotal.DraftLoadSash.Add(roomLoadSash);

                                AddLoad(roomLoadSash.LoadValue);
                            }
                            break;
                    }
                }


                // MinusFilter runs only after every part has been added, so the filter applies to
                // the summed subtotal rather than to each part.
                MinusFilter(sumLoad);

                // sumLoad is replaced by a new LoadValue before the category totals, so the
                // AddLoad calls made there do not change this stored subtotal.
                roomLoad.LoadTotal.IndoorLoadSubtotal = sumLoad;


                // 室負荷集計用の補正係数を計算
                roomLoad.LoadTotal.Coefficient = new LoadValue();

                //夏のメインの計算
                decimal wk_Supplementary = GetCoefficient(SeasonType.夏期);

                // One summer coefficient is copied into all four summer sensible hours, and winter
                // sensible gets its own value. The other slots of Coefficient stay as a new
                // LoadValue leaves them.
                roomLoad.LoadTotal.Coefficient.SummerSH.At09 = wk_Supplementary;
                roomLoad.LoadTotal.Coefficient.SummerSH.At12 = wk_Supplementary;
                roomLoad.LoadTotal.Coefficient.SummerSH.At14 = wk_Supplementary;
                roomLoad.LoadTotal.Coefficient.SummerSH.At16 = wk_Supplementary;

                //冬の計算
                roomLoad.LoadTotal.Coefficient.WinterSH = GetCoefficient(SeasonType.冬期);



                // *********************************
                // 外気量負荷
                // *********************************
                roomLoad.LoadTotal.OutdoorAirLoad = new CalcOutdoorAirLoadAtRoom(document, room, this).Calc();


                // *********************************
                // 室負荷集計
                // *********************************
                sumLoad = new LoadValue();

                // The outdoor air load is stored just above, before this loop, so FreshAir already
                // returns it while the categories are totalled. Each selected category is
                // totalled, and its IndoorLoadTotal is added into the new sumLoad.
                foreach (LoadTotalInfo loadZone in loadZones)
                {
                    RoomLoadByCategory loadTotal = new CalcLoadTotalAtRoom(
                        document,
                        this.room,
                        loadZone,
                        this).Calc();

                    // Each category's result is kept on the room so the per-category breakdown
                    // stays available next to the overall total.
                    roomLoad.LoadCategory.Add(loadTotal);
                    // This adds to sumLoad, which at this point is the new accumulator, not the
                    // subtotal.
                    AddLoad(loadTotal.LoadValue.IndoorLoadTotal);

                }

                // IndoorLoadTotal is the sum of the IndoorLoadTotal of every selected category.
                // With no selected category it stays an empty LoadValue.
                roomLoad.LoadTotal.IndoorLoadTotal = sumLoad;

                // *********************************
                // 取入外気負荷計算
                // *********************************
                roomLoad.LoadTotal.LoadTotal = CalcLoadTotalValue(
                    roomLoad.LoadTotal.IndoorLoadTotal,
                    roomLoad.LoadTotal.OutdoorAirLoad);

                // *********************************
                // ピーク時を求めるための処理
                // ここで各値のピーク時刻の設定と室負荷集計の最大ピーク時を求める
                // *********************************

                setPeakTime();


                // The room's result is appended only after its peak time has been set.
                document.RoomLoads.Add(roomLoad);
            }

            logger.LogInformation(LogUtility.GetEndLog("[計算]室負荷({0}室)", rooms.Count));
        }

        /// <summary>
        /// 空調計算の対象かを判定します
        /// </summary>
        /// <param name="aircon">冷房または暖房</param>
        /// <returns>計算対象の場合はtrue</returns>
        public bool IsAirConditioningCalc(AirconType aircon)
        {
            // Returns true when the room's AirconCalcType covers the given mode. 冷暖房負荷 covers both
            // modes, 冷房負荷のみ covers only 冷房, and 暖房負荷のみ covers only 暖房. Any other value gives
            // false.
            bool result = false;

            switch (room.AirconCalcType)
            {
                case AirconCalcType.冷暖房負荷:
                    result = true;
                    break;
                case AirconCalcType.冷房負荷のみ:
                    result = (aircon == AirconType.冷房)? true: false;
                    break;
                case AirconCalcType.暖房負荷のみ:
                    result = (aircon == AirconType.暖房)? true: false;
                    break;
            }

            return result;
        }

        public void MinusFilter(LoadValue loadValue)
        {
            // Each hourly and seasonal slot goes through room.MinusFilter, and the result is
            // written back into loadValue. The twelve summer slots (SH, LH and TH at 9, 12, 14 and
            // 16) use 冷房. Slots without a value stay null. Because it reads this.room, the current
            // room's setting applies.
            if (loadValue.SummerSH.At09.HasValue)
            {
                loadValue.SummerSH.At09 = room.MinusFilter(AirconType.冷房, loadValue.SummerSH.At09.Value);
            }

            if (loadValue.SummerSH.At12.HasValue)
            {
                loadValue.SummerSH.At12 = room.MinusFilter(AirconType.冷房, loadValue.SummerSH.At12.Value);
            }
            if (loadValue.SummerSH.At14.HasValue)
            {
                loadValue.SummerSH.At14 = room.MinusFilter(AirconType.冷房, loadValue.SummerSH.At14.Value);
            }
            if (loadValue.SummerSH.At16.HasValue)
            {
                loadValue.SummerSH.At16 = room.MinusFilter(AirconType.冷房, loadValue.SummerSH.At16.Value);
            }

            if (loadValue.SummerLH.At09.HasValue)
            {
                loadValue.SummerLH.At09 = room.MinusFilter(AirconType.冷房, loadValue.SummerLH.At09.Value);
            }
            if (loadValue.SummerLH.At12.HasValue)
            {
                loadValue.SummerLH.At12 = room.MinusFilter(AirconType.冷房, loadValue.SummerLH.At12.Value);
            }
            if (loadValue.SummerLH.At14.HasValue)
            {
                loadValue.SummerLH.At14 = room.MinusFilter(AirconType.冷房, loadValue.SummerLH.At14.Value);
            }
            if (loadValue.SummerLH.At16.HasValue)
            {
                loadValue.SummerLH.At16 = room.MinusFilter(AirconType.冷房, loadValue.SummerLH.At16.Value);
            }

            if (loadValue.SummerTH.At09.HasValue)
            {
                loadValue.SummerTH.At09 = room.MinusFilter(AirconType.冷房, loadValue.SummerTH.At09.Value);
            }
            if (loadValue.SummerTH.At12.HasValue)
            {
                loadValue.SummerTH.At12 = room.MinusFilter(AirconType.冷房, loadValue.SummerTH.At12.Value);
            }
            if (loadValue.SummerTH.At14.HasValue)
            {
                loadValue.SummerTH.At14 = room.MinusFilter(AirconType.冷房, loadValue.SummerTH.At14.Value);
            }
            if (loadValue.SummerTH.At16.HasValue)
            {
                loadValue.SummerTH.At16 = room.MinusFilter(AirconType.冷房, loadValue.SummerTH.At16.Value);
            }


            // The three winter slots use 暖房 instead of 冷房.
            if (loadValue.WinterSH.HasValue)
            {
                loadValue.WinterSH = room.MinusFilter(AirconType.暖房, loadValue.WinterSH.Value);
            }
            if (loadValue.WinterLH.HasValue)
            {
                loadValue.WinterLH = room.MinusFilter(AirconType.暖房, loadValue.WinterLH.Value);
            }
            if (loadValue.WinterTH.HasValue)
            {
                loadValue.WinterTH = room.MinusFilter(AirconType.暖房, loadValue.WinterTH.Value);
            }
        }

        /// <summary>
        /// 合計対象かを判定します
        /// </summary>
        /// <param name="loadTotalInfo"></param>
        /// <returns></returns>
        public bool IsLoadZone(LoadTotalInfo? loadTotalInfo)
        {
            // A null category is never a load zone. Otherwise the answer depends on the
            // RoomLoadTotalCategory of the room's zone. All accepts only 合計. 外皮_内部外気 accepts 内部_外気
            // and qualifying directions. 外皮内部_外気 accepts 外皮_内部 and 外気. 外皮_内部_外気 accepts 内部, 外気 and
            // qualifying directions. Any other pairing returns false.
            if (!(loadTotalInfo is LoadTotalInfo))
            {
                return false;
            }

            // The zone is read from the document on every call, so each category checked for a
            // room repeats this lookup.
            Zone zone        = document.ReadZone(room.ZoneID);

            if (loadTotalInfo.Value.LoadTotal == LoadTotalType.合計)
            {
                // 小計
                if (zone.RoomLoadTotalCategory == RoomLoadTotalType.All)
                {
                    return true;
                }
            }
            else if (((int)LoadTotalType.外皮N <= (int)loadTotalInfo.Value.LoadTotal) &&
                     ((int)loadTotalInfo.Value.LoadTotal <= (int)LoadTotalType.外皮NNW))
            {
                // LoadType1～16
                if (((zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮_内部外気) ||
                     (zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮_内部_外気)) &&
                    (zone.OtherTotalDirection(loadTotalInfo.Value.Direction) == true) &&
                    (document.IsRoomWallDirection(room.RoomStructures, loadTotalInfo.Value.Direction, true) == true))
                {
                    // A direction category passes only when three conditions hold: the zone
                    // setting fits, the zone's OtherTotalDirection accepts that direction, and the
                    // room has a wall facing it. The range test relies on 外皮N through 外皮NNW being
                    // consecutive enum values.
                    return true;
                }
            }
            else if (((int)loadTotalInfo.Value.LoadTotal) == (int)LoadTotalType.内部_外気)
            {
                // 外壁
                if (zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮_内部外気)
                {
                    return true;
                }
            }
            else if (((int)loadTotalInfo.Value.LoadTotal) == (int)LoadTotalType.外皮_内部)
            {
                // その他
                if (zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮内部_外気)
                {
                    return true;
                }
            }
            else if (((int)loadTotalInfo.Value.LoadTotal) == (int)LoadTotalType.内部)
            {
                // 内壁
                if (zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮_内部_外気)
                {
                    return true;
                }
            }
            else if (((int)loadTotalInfo.Value.LoadTotal) == (int)LoadTotalType.外気)
            {
                // 取入れ外気
                if ((zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮内部_外気) ||
                    (zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮_内部_外気))
                {
                    return true;
                }
            }

            // Categories that match none of the branches, or whose branch condition fails, are not
            // load zones.
            return false;
        }

        /// <summary>
        /// 合計対象(総合)の項目を返します
        /// </summary>
        /// <returns></returns>
        public List<LoadTotalInfo> GetLoadZones()
        {
            // Keeps, in the order of LoadTotals.Values, every entry that IsLoadZone accepts for
            // the current room. For a zone set to All, only an entry with 合計 can pass.
            List<LoadTotalInfo> results = new List<LoadTotalInfo>();

            foreach (var value in
                // 部門・時刻名・名称文字列の辞書
                LoadTotals.Values)
            {
                if (IsLoadZone(value))
                {
                    results.Add(value);
                }
            }

            return results;
        }

        /// <summary>
        /// 合計（種別）をDirectionType(方位)から取得します
        /// </summary>
        /// <param name="direction">方位の種類</param>
        /// <param name="innerLoadOnlyFlg">内壁しか考慮しない</param>
        public LoadTotalInfo? ItemByDirectionID(Belnedex.CommonEntity.Building.DirectionTypes direction, bool innerLoadOnlyFlg = false)
        {
            LoadTotalType loadtotal;

            // 日影 and 水平 map to 内部 when innerLoadOnlyFlg is true, otherwise to 内部_外気.
            switch(direction)
            {
                case Belnedex.CommonEntity.Building.DirectionTypes.日影:
                case Belnedex.CommonEntity.Building.DirectionTypes.水平:
                    if (innerLoadOnlyFlg != false)
                    {
                        loadtotal = LoadTotalType.内部;
                    }
                    else
                    {
                        loadtotal = LoadTotalType.内部_外気;
                    }

                    break;
                default:
                    // Every other direction maps by its offset from N, so a direction two steps
                    // after N maps to the category two steps after 外皮N. This relies on both enums
                    // listing the directions in the same order.
                    loadtotal = LoadTotalType.外皮N + ((int)direction - (int)Belnedex.CommonEntity.Building.DirectionTypes.N);
                    break;
            }

            foreach (var value in
                // 部門・時刻名・名称文字列の辞書
                LoadTotals.Values)
            {
                // The first LoadTotals entry with that category is returned. Null comes back when
                // none matches, and IsLoadZone treats null as not a load zone.
                if (value.LoadTotal == loadtotal)
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// 壁の情報を取得します
        /// </summary>
        /// <returns></returns>
        public List<StructureLoad> Walls(LoadTotalInfo loadTotalInfo)
        {
            // Reads roomLoad.LoadTotal.StructureLoad, so it returns parts only after that list has
            // been filled for the current room.
            List<StructureLoad> results = new List<StructureLoad>();

            foreach (var structureLoad in roomLoad.LoadTotal.StructureLoad)
            {
                switch (loadTotalInfo.LoadTotal)
                {
                    // 合計 and 外皮_内部 take every part.
                    case LoadTotalType.合計:
                    case LoadTotalType.外皮_内部:
                        // 小計 | その他
                        results.Add(structureLoad);
                        break;
                    case LoadTotalType.内部_外気:
                    case LoadTotalType.内部:


                        // For 内部_外気 and 内部, a part is left out when three things hold: its type
                        // lies between 窓ガラス and ピロティ床, its direction lies between N and NNW, and
                        // the category for its direction is itself a load zone of this room. All
                        // other parts are kept.
                        if (structureLoad.StructureTypeID >= Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス && structureLoad.StructureTypeID <= Belnedex.CommonEntity.Building.ComponentTypes.ピロティ床)
                        {
                            //外壁を集計する場合に、隣室等があったらその部材は集計しない

                            if (structureLoad.Direction >= Belnedex.CommonEntity.Building.DirectionTypes.N && structureLoad.Direction <= Belnedex.CommonEntity.Building.DirectionTypes.NNW)
                            {
                                //隣室等の単純な方位
                                if (IsLoadZone(ItemByDirectionID(structureLoad.Direction, loadTotalInfo.LoadTotal == LoadTotalType.内部)) == true)
                                {
                                    //例えば、外壁の場合に、
                                    //隣室を方位に持っている部材が見つかれば、その時点で集計は行わない
                                    //ここにある集計取得を行う条件は、部分合計のすべてのケースを含む
                                }
                                else
                                {
                                    results.Add(structureLoad);
                                }
                            }
                            else
                            {
                                //それ以外の方位
                                results.Add(structureLoad);
                            }
                        }
                        else
                        {
                            //外壁の部材ではないなら、そのデータは集計ゾーンに追加する
                            results.Add(structureLoad);

                        }

                        break;
                    // 外気 takes no structure parts.
                    case LoadTotalType.外気:
                        // 取入れ外気負荷は対象外
                        break;
                    // Every other category, including the direction categories, keeps only parts
                    // in the 窓ガラス to ピロティ床 range whose Direction equals the category's Direction.
                    default:

                        //その他の集計ゾーンの場合
                        if (structureLoad.StructureTypeID >= Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス && structureLoad.StructureTypeID <= Belnedex.CommonEntity.Building.ComponentTypes.ピロティ床)
                        {
                            //外壁の部材の場合のみ、方位が一致する部材を集計する
                            if (structureLoad.Direction == loadTotalInfo.Direction)
                            {
                                results.Add(structureLoad);
                            }
                        }

                        break;
                }
            }

            return results;
        }

        /// <summary>
        /// ガラスサッシの情報を取得します
        /// </summary>
        /// <returns></returns>
        public List<GlassSurfaceLoad> Glasses(LoadTotalInfo loadTotalInfo)
        {
            // Same selection as Walls, applied to roomLoad.LoadTotal.GlassSurfaceLoad. The
            // difference is in the default branch: it first requires the category to lie in the
            // 外皮N to 外皮NNW range, so other categories get no glass.
            List<GlassSurfaceLoad> results = new List<GlassSurfaceLoad>();

            foreach (var glassSurfaceLoad in roomLoad.LoadTotal.GlassSurfaceLoad)
            {
                switch (loadTotalInfo.LoadTotal)
                {
                    case LoadTotalType.合計: // 小計
                    case LoadTotalType.外皮_内部: // その他
                        results.Add(glassSurfaceLoad);
                        break;
                    case LoadTotalType.内部_外気: // 外壁
                    case LoadTotalType.内部: // 内壁

                        if (glassSurfaceLoad.Direction >= Belnedex.CommonEntity.Building.DirectionTypes.N && glassSurfaceLoad.Direction <= Belnedex.CommonEntity.Building.DirectionTypes.NNW)
                        {
                            // The glass is kept only when its direction's category is not a load
                            // zone. A null from ItemByDirectionID counts as not a load zone, so
                            // the glass is kept in that case too.
                            if (IsLoadZone(ItemByDirectionID(glassSurfaceLoad.Direction, loadTotalInfo.LoadTotal == LoadTotalType.内部)) !=  true)
                            {
                                results.Add(glassSurfaceLoad);
                            }
                        }
                        else
                        {
                            results.Add(glassSurfaceLoad);
                        }
                        break;
                    case LoadTotalType.外気:
                        // 取入れ外気負荷は対象外
                        break;
                    default:
                        if ((int)loadTotalInfo.LoadTotal >= (int)LoadTotalType.外皮N && (int)loadTotalInfo.LoadTotal <= (int)LoadTotalType.外皮NNW)
                        {
                            if (glassSurfaceLoad.Direction == loadTotalInfo.Direction)
                            {
                                results.Add(glassSurfaceLoad);
                            }
                        }
                        break;
                }
            }

            return results;
        }

        /// <summary>
        /// 照明負荷を取得します
        /// </summary>
        /// <returns></returns>
        public LoadValue Lighting(LoadTotalInfo loadTotalInfo)
        {
            // The room's lighting load counts in full toward 合計, 内部_外気, 内部 and 外皮_内部. Every other
            // category gets a new, empty LoadValue.
            switch (loadTotalInfo.LoadTotal)
            {
                case LoadTotalType.合計: // 小計
                case LoadTotalType.内部_外気: // 外壁
                case LoadTotalType.内部: // 内壁
                case LoadTotalType.外皮_内部: // その他
                    return roomLoad.LoadTotal.LightingLoad;
                case LoadTotalType.外皮N: // LoadType1
                case LoadTotalType.外皮NNE: // LoadType2
                case LoadTotalType.外皮NE: // LoadType3
                case LoadTotalType.外皮ENE: // LoadType4
                case LoadTotalType.外皮E: // LoadType5
                case LoadTotalType.外皮ESE: // LoadType6
                case LoadTotalType.外皮SE: // LoadType7
                case LoadTotalType.外皮SSE: // LoadType8
                case LoadTotalType.外皮S: // LoadType9
                case LoadTotalType.外皮SSW: // LoadType10
                case LoadTotalType.外皮SW: // LoadType11
                case LoadTotalType.外皮WSW: // LoadType12
                case LoadTotalType.外皮W: // LoadType13
                case LoadTotalType.外皮WNW: // LoadType14
                case LoadTotalType.外皮NW: // LoadType15
                case LoadTotalType.外皮NNW: // LoadType16
                    break;
                case LoadTotalType.外気: // 取入れ外気
                    break;
                default: // その他
                    break;
            }

            // This is the result for the direction categories, 外気 and any other value.
            return new LoadValue();
        }

        /// <summary>
        /// 人体負荷を取得します
        /// </summary>
        /// <returns></returns>
        public LoadValue Human(LoadTotalInfo loadTotalInfo)
        {
            // Same split as Lighting, applied to the room's human load.
            switch (loadTotalInfo.LoadTotal)
            {
                case LoadTotalType.合計: // 小計
                case LoadTotalType.内部_外気: // 外壁
                case LoadTotalType.内部: // 内壁
                case LoadTotalType.外皮_内部: // その他
                    return roomLoad.LoadTotal.HumanLoad;
                case LoadTotalType.外皮N: // LoadType1
                case LoadTotalType.外皮NNE: // LoadType2
                case LoadTotalType.外皮NE: // LoadType3
                case LoadTotalType.外皮ENE: // LoadType4
                case LoadTotalType.外皮E: // LoadType5
                case LoadTotalType.外皮ESE: // LoadType6
                case LoadTotalType.外皮SE: // LoadType7
                case LoadTotalType.外皮SSE: // LoadType8
                case LoadTotalType.外皮S: // LoadType9
                case LoadTotalType.外皮SSW: // LoadType10
                case LoadTotalType.外皮SW: // LoadType11
                case LoadTotalType.外皮WSW: // LoadType12
                case LoadTotalType.外皮W: // LoadType13
                case LoadTotalType.外皮WNW: // LoadType14
                case LoadTotalType.外皮NW: // LoadType15
                case LoadTotalType.外皮NNW: // LoadType16
                    break;
                case LoadTotalType.外気: // 取入れ外気
                    break;
                default: // その他
                    break;
            }

            return new LoadValue();
        }

        /// <summary>
        /// その他負荷を取得します
        /// </summary>
        /// <returns></returns>
        public OtherLoad Other(LoadTotalInfo loadTotalInfo)
        {
            // Starts with an empty OtherLoad, which is returned as is for any category outside the
            // four that get the room's other load.
            OtherLoad results = new OtherLoad();

            switch (loadTotalInfo.LoadTotal)
            {
                case LoadTotalType.合計: // 小計
                case LoadTotalType.内部_外気: // 外壁
                case LoadTotalType.内部: // 内壁
                case LoadTotalType.外皮_内部: // その他
                    results = roomLoad.LoadTotal.OtherLoad;
                    break;
                case LoadTotalType.外皮N: // LoadType1
                case LoadTotalType.外皮NNE: // LoadType2
                case LoadTotalType.外皮NE: // LoadType3
                case LoadTotalType.外皮ENE: // LoadType4
                case LoadTotalType.外皮E: // LoadType5
                case LoadTotalType.外皮ESE: // LoadType6
                case LoadTotalType.外皮SE: // LoadType7
                case LoadTotalType.外皮SSE: // LoadType8
                case LoadTotalType.外皮S: // LoadType9
                case LoadTotalType.外皮SSW: // LoadType10
                case LoadTotalType.外皮SW: // LoadType11
                case LoadTotalType.外皮WSW: // LoadType12
                case LoadTotalType.外皮W: // LoadType13
                case LoadTotalType.外皮WNW: // LoadType14
                case LoadTotalType.外皮NW: // LoadType15
                case LoadTotalType.外皮NNW: // LoadType16
                    break;
                case LoadTotalType.外気: // 取入れ外気
                    break;
                default: // その他
                    break;
            }

            return results;
        }

        /// <summary>
        /// サッシの隙間風負荷を取得します
        /// </summary>
        /// <returns></returns>
        public List<DraftLoadSash> SashDrafts(LoadTotalInfo loadTotalInfo)
        {
            // Returns the DraftLoadSash entries stored for the current room whose
            // LoadTotalCategory equals the category's LoadTotal. The list is empty when Calc added
            // no entry for that category.
            List<DraftLoadSash> results = new List<DraftLoadSash>();

            foreach (var sasshDraft in roomLoad.LoadTotal.DraftLoadSash)
            {
                // 集計区分が一致するか確認する
                if (sasshDraft.LoadTotalCategory == loadTotalInfo.LoadTotal)
                {
                    results.Add(sasshDraft);
                }
            }


            return results;
        }

        /// <summary>
        /// 取入れ外気負荷を取得します
        /// </summary>
        /// <returns></returns>
        public LoadValue FreshAir(LoadTotalInfo loadTotalInfo)
        {
            // The outdoor air load counts toward 合計, 内部_外気 and 外気 only. Every other category,
            // including 内部 and 外皮_内部, gets an empty LoadValue.
            switch (loadTotalInfo.LoadTotal)
            {
                case LoadTotalType.合計: // 小計
                case LoadTotalType.内部_外気: // 外壁
                case LoadTotalType.外気: // 取入れ外気
                    return roomLoad.LoadTotal.OutdoorAirLoad;
                case LoadTotalType.内部: // 内壁
                case LoadTotalType.外皮_内部: // その他
                case LoadTotalType.外皮N: // LoadType1
                case LoadTotalType.外皮NNE: // LoadType2
                case LoadTotalType.外皮NE: // LoadType3
                case LoadTotalType.外皮ENE: // LoadType4
                case LoadTotalType.外皮E: // LoadType5
                case LoadTotalType.外皮ESE: // LoadType6
                case LoadTotalType.外皮SE: // LoadType7
                case LoadTotalType.外皮SSE: // LoadType8
                case LoadTotalType.外皮S: // LoadType9
                case LoadTotalType.外皮SSW: // LoadType10
                case LoadTotalType.外皮SW: // LoadType11
                case LoadTotalType.外皮WSW: // LoadType12
                case LoadTotalType.外皮W: // LoadType13
                case LoadTotalType.外皮WNW: // LoadType14
                case LoadTotalType.外皮NW: // LoadType15
                case LoadTotalType.外皮NNW: // LoadType16
                    break;
                default: // その他
                    break;
            }

            return new LoadValue();
        }

        /// <summary>
        /// 負荷計算結果に負荷計算結果さらに加算します
        /// </summary>
        /// <param name="addValue"></param>
        public void AddLoad(LoadValue addValue)
        {
            // Adds into sumLoad, so the target depends on the stage of Calc: the indoor subtotal
            // before MinusFilter, or the category totals after sumLoad is reset.
            AddLoad(sumLoad, addValue);
        }

        /// <summary>
        /// 負荷計算結果に負荷計算結果さらに加算します
        /// </summary>
        /// <param name="resultValue">足される</param>
        /// <param name="addValue">足す</param>
        public void AddLoad(LoadValue resultValue, LoadValue addValue)
        {
            // Adds the fifteen slots pairwise with CalcUtility.AddValue and writes each sum back
            // into resultValue; addValue is only read.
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
        /// 負荷集計用の補正係数が取得
        /// </summary>
        /// <param name="season">季節の選択がsummerもしくはwinter</param>
        /// <returns>round(余裕率 × 冷房の場合:冷房時間帯 or 暖房の場合:暖房時間帯) </returns>
        public decimal GetCoefficient(SeasonType season)
        {
            // Any season other than 夏期 takes the winter branch.
            if (season == SeasonType.夏期)
            {
                decimal roomSummerMargin = ConvertUtility.ToDecimal(room.SHLoadCorrectionCoefMargin(AirconType.冷房));
                decimal roomSummerFun = ConvertUtility.ToDecimal(room.SHLoadCorrectionCoefSummerFun);

                // The summer coefficient is the cooling margin times
                // SHLoadCorrectionCoefSummerFun, rounded to two places with midpoints away from
                // zero. For example, 1.1 × 1.05 = 1.155 gives 1.16.
                return Math.Round(roomSummerMargin * roomSummerFun, 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                decimal roomWinterMargin = ConvertUtility.ToDecimal(room.SHLoadCorrectionCoefMargin(AirconType.暖房));
                decimal roomWinterIntermittent = ConvertUtility.ToDecimal(room.SHLoadCorrectionCoefIntermittent(AirconType.暖房));

                // Winter uses the heating margin times the heating intermittent coefficient,
                // rounded the same way.
                return Math.Round(roomWinterMargin * roomWinterIntermittent, 2, MidpointRounding.AwayFromZero);
            }
        }


        /// <summary>
        /// 取入外気負荷の計算処理を行います
        /// </summary>
        /// <param name="LoadIndoorTotal">室内負荷集計で求めたデータが格納されている必要があります</param>
        /// <param name="LoadFreshAir">取入外気負荷</param>
        /// <returns></returns>
        public LoadValue CalcLoadTotalValue(LoadValue LoadIndoorTotal, LoadValue LoadFreshAir)
        {
            // Builds a new LoadValue and leaves both inputs unchanged. Each slot is the indoor
            // total plus the outdoor air load, combined through CalcUtility.AddValue.
            LoadValue resultValue = new LoadValue();

            // ***********************
            // 取入外気負荷の計算処理
            // ***********************

            resultValue.SummerSH.At09 = CalcUtility.AddValue(LoadIndoorTotal.SummerSH.At09, LoadFreshAir.SummerSH.At09);
            resultValue.SummerSH.At12 = CalcUtility.AddValue(LoadIndoorTotal.SummerSH.At12, LoadFreshAir.SummerSH.At12);
            resultValue.SummerSH.At14 = CalcUtility.AddValue(LoadIndoorTotal.SummerSH.At14, LoadFreshAir.SummerSH.At14);
            resultValue.SummerSH.At16 = CalcUtility.AddValue(LoadIndoorTotal.SummerSH.At16, LoadFreshAir.SummerSH.At16);

            resultValue.SummerLH.At09 = CalcUtility.AddValue(LoadIndoorTotal.SummerLH.At09, LoadFreshAir.SummerLH.At09);
            resultValue.SummerLH.At12 = CalcUtility.AddValue(LoadIndoorTotal.SummerLH.At12, LoadFreshAir.SummerLH.At12);
            resultValue.SummerLH.At14 = CalcUtility.AddValue(LoadIndoorTotal.SummerLH.At14, LoadFreshAir.SummerLH.At14);
            resultValue.SummerLH.At16 = CalcUtility.AddValue(LoadIndoorTotal.SummerLH.At16, LoadFreshAir.SummerLH.At16);

            resultValue.SummerTH.At09 = CalcUtility.AddValue(LoadIndoorTotal.SummerTH.At09, LoadFreshAir.SummerTH.At09);
            resultValue.SummerTH.At12 = CalcUtility.AddValue(LoadIndoorTotal.SummerTH.At12, LoadFreshAir.SummerTH.At12);
            resultValue.SummerTH.At14 = CalcUtility.AddValue(LoadIndoorTotal.SummerTH.At14, LoadFreshAir.SummerTH.At14);
            resultValue.SummerTH.At16 = CalcUtility.AddValue(LoadIndoorTotal.SummerTH.At16, LoadFreshAir.SummerTH.At16);

            // Of the winter values only WinterTH is summed; WinterSH and WinterLH keep what a new
            // LoadValue holds.
            resultValue.WinterTH = CalcUtility.AddValue(LoadIndoorTotal.WinterTH, LoadFreshAir.WinterTH);

            return resultValue;
        }


        /// <summary>
        /// Must run after LoadTotal.LoadTotal is computed, since the peak time is taken from that
        /// total's summer total heat through SummerTHMaxTime.
        /// </summary>
        private void setPeakTime()
        {
            // *********************************
            // ピーク時を求めるための処理
            // ここで各値のピーク時刻の設定と室負荷集計の最大ピーク時を求める
            // *********************************

            CalcTimeType actual = roomLoad.LoadTotal.LoadTotal.SummerTHMaxTime();

            //室負荷集計のピーク時刻をセットする処理
            roomLoad.LoadTotal.StructureLoadTotal.SetPeak(actual);

            // Every stored aggregate of the room gets the same peak time as the overall total, so
            // all of them are tied to the one time found above.
            roomLoad.LoadTotal.GlassSurfaceLoadTotal.SetPeak(actual);
            roomLoad.LoadTotal.IndoorLoadSubtotal.SetPeak(actual);
            roomLoad.LoadTotal.IndoorLoadTotal.SetPeak(actual);
            roomLoad.LoadTotal.OutdoorAirLoad.SetPeak(actual);


            roomLoad.LoadTotal.LoadTotal.SetPeak(actual);

            // Translates the peak into an hour; for example, 夏期_14 gives PeakTime 14. Any result
            // other than the four summer hours leaves PeakTime null.
            switch (actual)
            {
                case CalcTimeType.夏期_9:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = 9;
                    break;
                case CalcTimeType.夏期_12:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = 12;
                    break;
                case CalcTimeType.夏期_14:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = 14;
                    break;
                case CalcTimeType.夏期_16:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = 16;
                    break;
                default:
                    roomLoad.LoadTotal.LoadTotal.PeakTime = null;
                    break;
            }
        }
    }

}

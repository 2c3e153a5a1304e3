/*
 * Holds the room list bound to the room registration screen, together with static routines that
 * push data from other screens into every room whose Name is not null: district draft conditions,
 * indoor usage conditions, glass and structure names, and an outdoor air recalculation. The copy
 * and recalculation routines each reach the shared page data through BindManager.Get(""). The
 * instance members read the same page data through BM to build ID-to-label dictionaries for
 * drop-down converters. SetViewOrder and SetStructureViewOrder number rooms and their structures
 * by the static sort settings, which are shared by every instance. The two height methods copy one
 * of a room's heights onto selected structures of the rooms ticked in a bulk-change list.
 */
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using static Belnedex.Brarerex.AcLoad7.Common.Constant;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 室情報データクラス
    /// </summary>
    public class RoomListDc
    {
        /// <summary>
        /// 室情報のソート方法
        /// </summary>
        public static SortType SortKind;

        /// <summary>
        /// 構成要素情報のソート方法
        /// </summary>
        public static StructureSortType StructureSortKind;

        /// <summary>
        /// 貼り付け処理中か
        /// </summary>
        public bool IsPasteInProgress;

        /// <summary>
        /// 選択中のビュー
        /// </summary>
        [DataMember]
        public ViewType ViewType { get; set; }

        /// <summary>
        /// 選択されている行
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        [DataMember]
        public Int32 SelectedIndex { get; set; }

        /// <summary>
        /// 地区データ（隙間風条件）の反映
        /// </summary>
        public static void CopyDistrictData()
        {
            ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            // The start entry is matched by an end entry on every exit path, including the early
            // return below, so the log always shows the method's span.
            logger.LogInformation(LogUtility.GetStartLog(""));

            // インスタンス取得
            BindManager bindManager = BindManager.Get("");

            //全室リストを取得する。
            List<RoomDc> rooms = bindManager.PageData.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);
            if (rooms == null)
            {
                // The end entry is written before leaving early, so the start and end log lines
                // stay paired.
                logger.LogInformation(LogUtility.GetEndLog(""));
                return;
            }

            //風速(初期値：0x)
            decimal? speed = null;
            // Both speed and speedtype are declared outside the loops and overwritten on each
            // pass. speedtype's initial value is replaced by the room's seasonal setting before
            // the switch reads it.
            WindSpeedType speedtype = WindSpeedType.風速2;

            //全室分拡張区画隙間風発生条件判定と隙間風風量判定
            foreach (RoomDc roomData in rooms)
            {
                //窓タイプの構成要素を取得する。
                List<StructureDc> structures = roomData.StructureItemsSource.
                    FindAll(item => item.RoomID == roomData.ID
                        && item.StructureType == ComponentTypes.窓ガラス
                        && item.IsEnabled);
                if (structures != null)
                {
                    //判定区分ごと・窓構成要素ごとで処理を実行する。
                    foreach (StructureDc structure in structures)
                    {
                        // Every SeasonType value is visited for every enabled window of the room.
                        // 夏期 writes the Summer* properties, and any other season writes the
                        // Winter* properties.
                        foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                        {
                            //拡張区画隙間風発生条件判定を再計算して表示更新する。
                            if (roomData.DraftLoadSashDirection == SashDraftDirectionType.最多風向の影響方位)
                            {
                                //日射風向きが最多風向の場合は方位で設定された最多風向を取得する。
                                bool isWindy;
                                // Only the first outdoor condition row is consulted, for its most
                                // frequent wind direction in this season. Rooms whose
                                // DraftLoadSashDirection is another setting keep their
                                // Summer/WinterCalcCategory unchanged.
                                DirectionTypes wind = bindManager.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource
                                    .FirstOrDefault()
                                    .MostWindDirection(season);

                                //発生条件を判定する。
                                isWindy = structure.IsDraftWindSashDirectionRange(wind, structure.Direction);

                                //発生条件判定を反映する
                                if (season == SeasonType.夏期)
                                {
                                    structure.SummerCalcCategory = isWindy;
                                }
                                else
                                {
                                    structure.WinterCalcCategory = isWindy;
                                }
                            }

                            //隙間風風量判定で使用する拡張サッシ種別が設定されているものだけ再計算して表示更新する。
                            if (structure.DraftSash != SashDefaultType.直接入力)
                            {
                                //指定区画サッシ風量を取得する。
                                AluminumSashDraftVolume draftSashVolume = bindManager.MasterData.AluminumSashDrafts
                                    .FindAll(item => item.AluminumSashID == (int)structure.DraftSash && item.AirTightness == structure.AirTightness)
                                    .FirstOrDefault();
                                // Reached only for sashes that are not 直接入力, so directly entered
                                // values are left as typed. The volume row just looked up matches
                                // both the sash kind, as its enum number, and the structure's
                                // AirTightness, taking the first match. The season then chooses
                                // which of the room's two wind speed settings selects the column
                                // below.
                                if (season == SeasonType.夏期)
                                {
                                    speedtype = roomData.DraftLoadSashSummerWindSpeed;
                                }
                                else
                                {
                                    speedtype = roomData.DraftLoadSashWinterWindSpeed;
                                }
                                //使用する風速を取得する。
                                switch (speedtype)
                                {
                                    // Each wind speed type maps to its own column of the sash
                                    // volume row, so 風速6 reads WindSpeed06.
                                    case WindSpeedType.風速2:
                                        speed = draftSashVolume.WindSpeed02;
                                        break;
                                    case WindSpeedType.風速4:
                                        speed = draftSashVolume.WindSpeed04;
                                        break;
                                    case WindSpeedType.風速6:
                                        speed = draftSashVolume.WindSpeed06;
                                        break;
                                    case WindSpeedType.風速8:
                                        speed = draftSashVolume.WindSpeed08;
                                        break;
                                    case WindSpeedType.風速10:
                                        speed = draftSashVolume.WindSpeed10;
                                        break;
                                }
                                // The per-area value is stored first, because the volume step
                                // below reads it back through AirVolumePerArea(season).
                                if (season == SeasonType.夏期)
                                {
                                    structure.SummerAirVolumePerArea = speed;
                                }
                                else
                                {
                                    structure.WinterAirVolumePerArea = speed;
                                }
                                //サッシ隙間風風量判定を行う
                                decimal total = structure.Total != null ? structure.Total.Value : 0;
                                // A missing Total or per-area value counts as 0, which gives a
                                // volume of 0 rather than null.
                                decimal per = structure.AirVolumePerArea(season) != null ? structure.AirVolumePerArea(season).Value : 0;
                                // The volume is rounded to a whole number with halves going away
                                // from zero. For example, Total 2.5 × per-area 3 = 7.5 becomes 8,
                                // and 2.4 × 3 = 7.2 becomes 7.
                                decimal volume = Math.Round(total * per, MidpointRounding.AwayFromZero);

                                if (season == SeasonType.夏期)
                                {
                                    structure.SummerAirVolume = volume;
                                }
                                else
                                {
                                    structure.WinterAirVolume = volume;
                                }
                            }
                        }
                    }
                }
            }

            //全室分隙間風風量数式変更
            foreach (RoomDc roomData in rooms)
            {
                //数式変更選択時のみ隙間風風量を表示する。
                if (roomData.DraftLoadSashCalcCategory == SashDraftCalcType.計算する)
                {
                    //夏期と冬期の隙間風風量を計算し、"夏期=×× 冬期=××"の形でDraftLoadSashAirVolumeに設定する。
                    int summerDraftVolume = RoomDc.GetSashDraftVolume(roomData.ID, SeasonType.夏期);
                    // This runs as a second pass, only after every window of every room has had
                    // its seasonal volumes written. RoomDc.GetSashDraftVolume receives just the
                    // room ID and season.
                    int winterDraftVolume = RoomDc.GetSashDraftVolume(roomData.ID, SeasonType.冬期);
                    // The result is display text such as "夏期=120 冬期=95". Rooms whose calculation
                    // type is not 計算する keep whatever text they already had.
                    roomData.DraftLoadSashAirVolume = string.Format("夏期={0} 冬期={1}", summerDraftVolume, winterDraftVolume);
                }
            }
            logger.LogInformation(LogUtility.GetEndLog(""));
        }
        /// <summary>
        /// 外気量の再計算
        /// </summary>
        public static void RecalcOutdoorAir()
        {
            // Recomputes the outdoor air chain for each named room in a fixed order: people count,
            // air per person, air by air changes, required air, then design air. Each step reads
            // the value the previous step just wrote.
            PageDataContextContainer DC = BindManager.Get("").PageData;

            List<RoomDc> room = DC.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);

            // RoomRegist.DoCheck is saved and cleared while room properties are written, then
            // restored to its earlier value rather than forced to true.
            Boolean tmpDoCheck = RoomRegist.DoCheck;
            RoomRegist.DoCheck = false;

            for (Int32 i = 0; i < room.Count; i++)
            {

                //人員負荷（設計人数） = 人員密度＊室面積
                if (room[i].HumanLoadPeopleDensity!=null)
                {
                    // A missing Area counts as 0. The count is rounded up to a whole person, so
                    // 30.5 ㎡ × 0.2 people/㎡ = 6.1 gives 7.
                    decimal area = (room[i].Area != null) ? room[i].Area.Value : 0;
                    // When HumanLoadPeopleDensity is null this step is skipped and the room keeps
                    // its stored people count.
                    room[i].HumanLoadPeopleCount = Math.Ceiling(area * room[i].HumanLoadPeopleDensity.Value);

                }

                //一人当たり（設計外気量） = （設計人数）＊一人当たり外気量
                if (room[i].OutdoorAirPerPpeople != null)
                {
                    // This uses the count from the step above, or the stored count when no density
                    // is set. For example, 7 people × 25 = 175.
                    decimal people = (room[i].HumanLoadPeopleCount != null) ? room[i].HumanLoadPeopleCount.Value : 0;
                    room[i].OutdoorAirPerRoom = Math.Ceiling(people * room[i].OutdoorAirPerPpeople.Value);
                    room[i].NotifyPropertyChanged("OutdoorAirPerRoom");
                }

                //室換気（必要外気量） ＝ 換気回数＊室容積
                if (room[i].OutdoorAirTimes != null)
                {
                    // A missing Volume counts as 0. For example, 80 × 2 changes = 160, rounded up
                    // to a whole number.
                    decimal volume = (room[i].Volume != null) ? room[i].Volume.GetValueOrDefault() : 0;
                    room[i].OutdoorAirPerRoomVentilation = Math.Ceiling(volume * room[i].OutdoorAirTimes.Value);
                    room[i].NotifyPropertyChanged("OutdoorAirPerRoomVentilation");
                }

                //必要外気量の決定
                if (room[i].OutdoorAirPerRoom != null || room[i].OutdoorAirPerRoomVentilation != null)
                {
                    // When either figure is present, a missing one counts as 0 and the larger
                    // figure wins. 175 against 160 gives 175, and a tie takes b, which has the
                    // same value.
                    decimal a = room[i].OutdoorAirPerRoom.GetValueOrDefault(); //（設計外気量）
                    decimal b = room[i].OutdoorAirPerRoomVentilation.GetValueOrDefault(); //（必要外気量）
                    if (a > b)
                    {
                        room[i].OutdoorAirRequired = a;
                    }
                    else
                    {
                        room[i].OutdoorAirRequired = b;
                    }
                    room[i].NotifyPropertyChanged("OutdoorAirRequired");
                }

                //直入力にチェックが入っていない場合は「設計外気量」を再計算する。
                if (!room[i].OutdoorAirDesignIsDirect)
                {
                    //データソースを取得
                    decimal designKigaryo = DC.DesignCondition.Property.DesignOutdoorAir;
                    // This rounds the required air up to the next multiple of DesignOutdoorAir,
                    // exact for whole numbers such as the ceiling results above. With 175 and a
                    // unit of 50, (175 + 49) / 50 = 4.48, floored to 4, gives 200, and 150 gives
                    // exactly 150. DesignOutdoorAir must be nonzero, or the decimal division
                    // throws DivideByZeroException.
                    decimal x = Math.Floor((((decimal?)room[i].OutdoorAirRequired).GetValueOrDefault(0) + designKigaryo - 1) / designKigaryo);
                    room[i].OutdoorAirDesign = designKigaryo * x;
                    room[i].NotifyPropertyChanged("OutdoorAirDesign");
                }
            }
            // Rooms marked OutdoorAirDesignIsDirect keep their entered design air, while every
            // other value above is still recalculated.
            RoomRegist.DoCheck = tmpDoCheck;
        }
        /// <summary>
        /// 室使用条件データコピー
        /// </summary>
        public static void CopyIndoorData()
        {
            ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            logger.LogInformation(LogUtility.GetStartLog(""));

            // For each named room, looks up the master records the room refers to by ID and copies
            // them into the room through its Copy* methods.
            PageDataContextContainer DC = BindManager.Get("").PageData;

            List<RoomDc> room = DC.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);

            for (Int32 i = 0; i < room.Count; i++)
            {
                if (DC.IndoorData.IndoorConditionGroupItemsSource != null)
                {
                    // Only a master with the same ID and a non-empty Name counts as a match. When
                    // nothing matches, the room keeps its current values for that group. Only the
                    // group list is checked for null here.
                    IndoorConditionGroupDc indoorGroup = DC.IndoorData.IndoorConditionGroupItemsSource.FindAll(x => x.ID == room[i].IndoorConditionGroupID
                        && !string.IsNullOrEmpty(x.Name)).FirstOrDefault();

                    if (indoorGroup != null)
                    {
                        room[i].CopyIndoorConditionGroup(indoorGroup);
                    }
                }
                // The room, lighting, human and office-machine lookups follow the same pattern,
                // each keyed by its own room field, such as IndoorConditionRoomID or
                // LightingLoadRoomID.
                IndoorConditionDc indoor = DC.IndoorData.IndoorConditionItemsSource.FindAll(x => x.ID == room[i].IndoorConditionRoomID
                    && !string.IsNullOrEmpty(x.Name)).FirstOrDefault();

                if (indoor != null)
                {
                    room[i].CopyIndoorCondition(indoor);
                }

                LightingPowerConsumptionDc lighting = DC.IndoorData.LightingPowerConsumptionItemsSource.FindAll(x => x.ID == room[i].LightingLoadRoomID
                    && !string.IsNullOrEmpty(x.Name)).FirstOrDefault();
                if (lighting != null)
                {
                    room[i].CopyLightingPowerConsumption(lighting);
                }

                HumanCalorificValueDc human = DC.IndoorData.HumanCalorificValueItemsSource.FindAll(x => x.ID == room[i].HumanLoadRoomID
                    && !string.IsNullOrEmpty(x.Name)).FirstOrDefault();

                if (human != null)
                {
                    room[i].CopyHumanCalorificValue(human);
                }

                OfficeMachinePowerConsumptionDc office = DC.IndoorData.OfficeMachinePowerConsumptionItemsSource.FindAll(x => x.ID == room[i].OtherLoadRoomID
                    && !string.IsNullOrEmpty(x.Name)).FirstOrDefault();

                if (office != null)
                {
                    room[i].CopyOfficeMachinePowerConsumption(office);
                }
            }
            logger.LogInformation(LogUtility.GetEndLog(""));
        }
        /// <summary>
        /// 窓・構成要素情報条件データコピー
        /// </summary>
        public static void CopyGlassStructureData()
        {
            ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            logger.LogInformation(LogUtility.GetStartLog(""));

            // For each named room, refreshes every named structure from the glass and structure
            // masters, matching on StructureID.
            PageDataContextContainer DC = BindManager.Get("").PageData;

            List<RoomDc> rooms = DC.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);
            if (rooms == null)
            {
                logger.LogInformation(LogUtility.GetEndLog(""));
                return;
            }
            foreach (RoomDc room in rooms)
            {
                //窓にデータを設定する。
                //ガラス条件ID、ガラス条件名称を保存する。
                List<StructureDc> structures = room.StructureItemsSource.FindAll(x => x.StructureName != null);
                if (structures != null)
                {
                    foreach (StructureDc structure in structures)
                    {
                        switch (structure.StructureType)
                        {
                            case ComponentTypes.窓ガラス:
                                {
                                    //窓ガラス情報からガラス条件名称を取得する。
                                    GlassSymbolNameDc modelGlass = DC.GlassStructure.Glass.NameListItemSource
                                        .Where(x => x.ID == structure.StructureID)
                                        .FirstOrDefault();
                                    // A window whose glass ID is not in the glass list is skipped,
                                    // and the loop goes on to the next structure.
                                    if (modelGlass == null)
                                    {
                                        continue;
                                    }
                                    // The same glass record is applied twice: once with the
                                    // window/roof ID and true, and once with the louver ID and
                                    // false.
                                    structure.CopyGlass(modelGlass, structure.WindowRoofID, true);
                                    structure.CopyGlass(modelGlass, structure.LouverID, false);
                                }
                                break;
                            // These structure types share one lookup through
                            // GetNameListItemSource(StructureType). A type not listed in this
                            // switch, such as 地中壁, is not refreshed.
                            case ComponentTypes.土間床:
                            case ComponentTypes.屋根:
                            case ComponentTypes.ドア:
                            case ComponentTypes.天井_床:
                            case ComponentTypes.外壁:
                            case ComponentTypes.ピロティ床:
                            case ComponentTypes.内壁:
                                // 構成要素情報から名称を取得する
                                SymbolNameDc modelSymbol = DC.GlassStructure.GetNameListItemSource(structure.StructureType)
                                    .Where(x => x.ID == structure.StructureID)
                                    .FirstOrDefault();
                                if (modelSymbol != null)
                                {
                                    structure.CopyStructure(modelSymbol);
                                }
                                break;
                        }
                    }
                }
            }
            logger.LogInformation(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 室の表示順の設定
        /// </summary>
        public static void SetViewOrder(IEnumerable<RoomDc> rooms, Boolean isSave = false)
        {
            IEnumerable<RoomDc> orderedRooms;
            // SortKind is static, so one setting orders the rooms for every caller.
            switch (SortKind)
            {
                case SortType.室番号順:
                    // OrderBy is stable, so rooms with equal keys keep their incoming order.
                    orderedRooms = rooms.OrderBy(x => x.Number); //室番号
                    break;
                case SortType.階_室名順:
                    // Rooms are sorted by floor name, then by room name within a floor.
                    orderedRooms = rooms.OrderBy(x => x.FloorName).ThenBy(x => x.Name); // 階の名称＞部屋名称
                    break;
                default:
                    // Any other sort kind keeps the incoming order and only renumbers it.
                    orderedRooms = rooms;
                    break;
            }

            Int32 index = 0;
            foreach (RoomDc room in orderedRooms)
            {
                // SortIndex and ViewOrder both receive the same 1-based position, so the third
                // room in order gets 3 for both.
                room.SortIndex = ++index;
                room.ViewOrder = index;

                // Each room's structures are renumbered in the same pass, by the static
                // StructureSortKind.
                SetStructureViewOrder(room);
            }
        }

        /// <summary>
        /// 構成要素の表示順の設定
        /// </summary>
        public static void SetStructureViewOrder(RoomDc room)
        {
            Int32 index = 0;

            IEnumerable<StructureDc> orderedStructures;
            // Only structures with a StructureName are numbered. The others keep whatever
            // SortIndex and ViewOrder they had.
            if (StructureSortKind == StructureSortType.構造体区分_方位順)
            {
                // Structures are ordered by division number, then direction number, then name. The
                // numbering restarts at 1 for each room.
                orderedStructures = room.StructureItemsSource.FindAll(x => x.StructureName != null)
                                            .OrderBy(x => x.DivisionNumber)      // 区画数
                                            .ThenBy(x => x.DirectionNumber) // 方位数
                                            .ThenBy(x => x.StructureName);  // 名称
            }
            else
            {
                // Any other structure sort kind keeps list order and just renumbers it.
                orderedStructures = room.StructureItemsSource.FindAll(x => x.StructureName != null);
            }

            foreach (StructureDc structure in orderedStructures)
            {
                // SortIndex and ViewOrder receive the same 1-based position.
                structure.SortIndex = ++index;
                structure.ViewOrder = index;
            }
        }

        /// <summary>
        /// BM is resolved once when the instance is created and is kept out of serialization. The
        /// converter methods below read page data through it.
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public BindManager BM { get; set; } = BindManager.Get("");

        /// <summary>
        /// 室情報リスト
        /// </summary>
        [DataMember]
        public List<RoomDc> RoomItemSource { get; set; } = new List<RoomDc>();

        /// <summary>
        /// 室使用条件のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterIndoorConditionGroup()
        {
            //室使用条件コンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();

            //ゼロは手入力にする。
            dic[0] = Constant.DirectInput;
            //室使用条件マスタからコンバーターリストを取得する
            if (BM.PageData.IndoorData.IndoorConditionGroupItemsSource != null)
            {
                // Key 0 is reserved for direct input. Each master with a non-null Name adds its ID
                // with its name. A later entry with an ID already present, including 0, replaces
                // that entry's label.
                foreach (IndoorConditionGroupDc indoor in BM.PageData.IndoorData.IndoorConditionGroupItemsSource)
                {
                    if (indoor.Name != null)
                    {
                        String name = indoor.Name;
                        while (RoomRegist.isExistName(dic, name))
                        {
                            name = name + "\u0003";
                        }
                        dic[indoor.ID] = name;
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// 室使用条件のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterIndoorCondition()
        {
            //室使用条件コンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();

            //ゼロは手入力にする。
            dic[0] = Constant.DirectInput;
            //室使用条件マスタからコンバーターリストを取得する
            foreach (IndoorConditionDc indoor in BM.PageData.IndoorData.IndoorConditionItemsSource)
            {
                // This builds the same kind of dictionary as the group converter, but from the
                // room condition list. This list is not checked for null first.
                if (indoor.Name != null)
                {
                    String name = indoor.Name;
                    while (RoomRegist.isExistName(dic, name))
                    {
                        name = name + "\u0003";
                    }
                    dic[indoor.ID] = name;
                }
            }
            return dic;
        }

        /// <summary>
        /// 照明負荷のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterLightingLoad()
        {
            //照明負荷コンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();

            //ゼロは手入力にする。
            dic[0] = Constant.DirectInput;
            //消費電力入力を追加する。
            dic[Constant.RoomLightShohi] = Constant.PowerConsumptionInput;
            //照明負荷マスタからコンバーターリストを取得する
            foreach (LightingPowerConsumptionDc lamp in BM.PageData.IndoorData.LightingPowerConsumptionItemsSource)
            {
                // Besides direct input, the key Constant.RoomLightShohi is reserved for
                // power-consumption input before the lighting masters are added.
                if (lamp.Name != null)
                {
                    String name = lamp.Name;
                    // When a standard illumination is set, it is shown after the name, as in
                    // "Office (500lx)". The duplicate check then runs on the combined label.
                    if (lamp.StandardIllumination != null) name = name + string.Format(" ({0}lx)", lamp.StandardIllumination);
                    while (RoomRegist.isExistName(dic, name))
                    {
                        name = name + "\u0003";
                    }
                    dic[lamp.ID] = name;
                }
            }
            return dic;
        }

        /// <summary>
        /// 照明負荷タイプのコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterLightingLoadType()
        {
            //照明負荷コンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();
            foreach (LightingLoadType item in Enum.GetValues(typeof(LightingLoadType)))
            {
                // Each enum value is keyed by its integer value and labelled by LightFormTypeName,
                // in enum declaration order.
                dic[(Int32)item] = LightFormTypeName(item);
            }
            return dic;
        }

        /// <summary>
        /// 人体からの発熱負荷のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterHumanLoad()
        {
            //人体からの発熱量コンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();

            //ゼロは手入力にする。
            dic[0] = Constant.DirectInput;
            //人体発熱量マスタからコンバーターリストを取得する
            foreach (HumanCalorificValueDc human in BM.PageData.IndoorData.HumanCalorificValueItemsSource)
            {
                if (human.Name != null)
                {
                    String name = human.Name;
                    // Density takes precedence over count, as in "Office [0.2人/㎡]". Count is shown
                    // as "[5人/室]" only when no density is set, and neither is shown when both are
                    // missing.
                    if (human.PeopleDensity.HasValue)
                    {
                        name += string.Format(" [{0}人/㎡]", human.PeopleDensity);
                    }
                    else if (human.PeopleCount.HasValue)
                    {
                        name += string.Format(" [{0}人/室]", human.PeopleCount);
                    }
                    while (RoomRegist.isExistName(dic, name))
                    {
                        name = name + "\u0003";
                    }
                    dic[human.ID] = name;
                }
            }
            return dic;
        }

        /// <summary>
        /// その他機器負荷のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterOtherLoad()
        {
            //その他機器負荷コンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();

            //ゼロは手入力にする。
            dic[0] = Constant.DirectInput;

            //事務機器消費電力マスタからコンバーターリストを取得する
            foreach (OfficeMachinePowerConsumptionDc office in BM.PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource)
            {
                if (office.Name != null)
                {
                    String name = office.Name;
                    // When a power consumption is set, it is shown after the name, as in "Office
                    // [15W/㎡]".
                    if (office.PowerConsumption.HasValue)
                    {
                        name += string.Format(" [{0}W/㎡]", office.PowerConsumption);
                    }
                    while (RoomRegist.isExistName(dic, name))
                    {
                        name = name + "\u0003";
                    }
                    dic[office.ID] = name;
                }
            }
            return dic;
        }

        /// <summary>
        /// 隙間風風量計算方法の計算方法のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterSashDraftCalcType()
        {
            //隙間風風量計算方法の計算方法のコンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();
            foreach (SashDraftCalcType item in Enum.GetValues(typeof(SashDraftCalcType)))
            {
                // Each enum value is keyed by its integer value and labelled by
                // SashDraftCalcTypeName.
                dic[(Int32)item] = SashDraftCalcTypeName(item);
            }
            return dic;
        }



        /// <summary>
        /// 計算方法のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterCalcType()
        {
            //計算方法のコンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();
            foreach (CalcType item in Enum.GetValues(typeof(CalcType)))
            {
                // Each CalcType value is labelled by OutdoorAirCalcTypeName.
                dic[(Int32)item] = OutdoorAirCalcTypeName(item);
            }
            return dic;
        }

        /// <summary>
        /// 空調機計算方法のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterAirconCalcType()
        {
            //空調機計算方法のコンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();
            foreach (AirconCalcType item in Enum.GetValues(typeof(AirconCalcType)))
            {
                dic[(Int32)item] = AirconCalcTypeName(item);
            }
            return dic;
        }

        /// <summary>
        /// 構成要素補正条件のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterCorrectionConditionType()
        {
            //計算方法のコンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();
            foreach (CeilingTempCorrectionConditionType item in Enum.GetValues(typeof(CeilingTempCorrectionConditionType)))
            {
                // Each correction condition value is labelled by
                // CeilingTempCorrectionConditionTypeName.
                dic[(Int32)item] = CeilingTempCorrectionConditionTypeName(item);
            }
            return dic;
        }

        /// <summary>
        /// ブラインド使用状態のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterBlindOpenType()
        {
            //ブラインド使用状態のコンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();
            foreach (BlindOpenType item in Enum.GetValues(typeof(BlindOpenType)))
            {
                dic[(Int32)item] = AirconCalcTypeName(item);
            }
            return dic;
        }

        /// <summary>
        /// 負荷値減算するのコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterLoadValueMinusType()
        {
            //負荷値減算するのコンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();
            foreach (LoadValueMinusType item in Enum.GetValues(typeof(LoadValueMinusType)))
            {
                // Each value is labelled by LoadValueMinusTypeName.
                dic[(Int32)item] = LoadValueMinusTypeName(item);
            }
            return dic;
        }

        /// <summary>
        /// ゾーンのコンバータ
        /// </summary>
        /// <returns></returns>
        public List<String> GetValueConverterZone()
        {
            List<String> dic = new List<String>();

            // The zone labels come from ZoneRegist.GetValueConverterZone(null) and are copied into
            // a new list that the caller owns.
            dic.AddRange(ZoneRegist.ZoneRegist.GetValueConverterZone(null));

            return dic;
        }

        /// <summary>
        /// 非空調室のコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterNonAirconRoom()
        {
            //非空調室コンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();

            //非空調室データソース
            foreach (NonAirconRoomDc nonAircon in BM.PageData.IndoorData.NonAirconRoomItemsSource)
            {
                // Unlike the other master converters, this one has no key-0 direct-input entry.
                // Only named non-air-conditioned rooms appear, with the same duplicate-name
                // suffixing.
                if (nonAircon.Name != null)
                {
                    String name = nonAircon.Name;
                    while (RoomRegist.isExistName(dic, name))
                    {
                        name = name + "\u0003";
                    }
                    dic[nonAircon.ID] = name;
                }
            }
            return dic;
        }

        /// <summary>
        /// 地下深さのコンバータ
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, String> GetValueConverterUndergroundDepth()
        {
            //地下深さのコンバータを作成する。
            Dictionary<Int32, String> dic = new Dictionary<Int32, String>();
            foreach (UndergroundDepthType item in Enum.GetValues(typeof(UndergroundDepthType)))
            {
                // Each depth value is labelled by GroundDepthName.
                dic[(Int32)item] = GroundDepthName(item);
            }
            return dic;
        }

        /// <summary>
        /// 構成要素＞床にて、高さ情報を一括変更する。
        /// </summary>
        /// <param name="isSkipIfHeightIsEmpty">要素に高さ情報がない場合処理をスキップするか</param>
        /// <param name="roomDisplayItems">対象室一覧</param>
        public void ChangeFloorHeights(Boolean isSkipIfHeightIsEmpty, List<CheckBulkChangeWindow.RoomDisplayItem> roomDisplayItems)
        {
            // A null list changes nothing. An empty list, or one with nothing ticked, also changes
            // nothing, because no room IDs are collected.
            if (roomDisplayItems == null)
            {
                return;
            }

            // Only rooms ticked for change are updated. Room IDs that do not exist are ignored.
            // A loop, not a lambda over RoomDisplayItem: the type is nested in a window, and a cached
            // lambda of it would make every lambda of this class need WPF to load.
            var roomIds = new List<int>();
            foreach (var x in roomDisplayItems) { if (x.IsChange) roomIds.Add(x.RoomId); }

            // Rooms are matched by ID against the ticked list, so listed IDs with no matching room
            // have no effect.
            var rooms = RoomItemSource.Where(r => roomIds.Contains(r.ID)).ToList();
            // 室
            foreach (var room in rooms)
            {
                // 床情報
                var height = room.FloorHeight;
                // 构成要素一覧
                var structures = room.StructureItemsSource.Where(s => s.StructureType == ComponentTypes.外壁);

                // Every 外壁 structure of the room receives the room's FloorHeight. Other structure
                // types are not touched.
                foreach (var structure in structures)
                {
                    if (isSkipIfHeightIsEmpty)
                    {
                        if (structure.Height == null)
                        {
                            continue;
                        }
                    }
                    // With isSkipIfHeightIsEmpty set, only structures that already have a height
                    // are overwritten. Otherwise every matching structure is set, even one with no
                    // height yet.
                    structure.Height = height;
                }
            }
        }
        /// <summary>
        /// 構成要素＞天井＞コンクリート天井にて、高さ情報を一括変更する。
        /// </summary>
        /// <param name="isSkipIfHeightIsEmpty">要素に高さ情報がない場合処理をスキップするか</param>
        public void ChangeCeilingHeights(Boolean isSkipIfHeightIsEmpty, List<CheckBulkChangeWindow.RoomDisplayItem> roomDisplayItems)
        {
            if (roomDisplayItems == null)
            {
                return;
            }

            // Both plain ceilings and concrete ceilings take the room's CeilingHeight.
            // A loop, not a lambda over RoomDisplayItem: the type is nested in a window, and a cached
            // lambda of it would make every lambda of this class need WPF to load.
            var roomIds = new List<int>();
            foreach (var x in roomDisplayItems) { if (x.IsChange) roomIds.Add(x.RoomId); }

            // Rooms are selected the same way as in ChangeFloorHeights.
            var rooms = RoomItemSource.Where(r => roomIds.Contains(r.ID)).ToList();
            // 室
            foreach (var room in rooms)
            {
                // 室情報の天井高さ
                var height = room.CeilingHeight;
                // 构成要素一覧
                var structures = room.StructureItemsSource.Where(s => s.StructureType == ComponentTypes.内壁 || s.StructureType == ComponentTypes.地中壁);

                // Every 内壁 and 地中壁 structure of the room receives the room's CeilingHeight.
                foreach (var structure in structures)
                {
                    if (isSkipIfHeightIsEmpty)
                    {
                        if (structure.Height == null)
                        {
                            continue;
                        }
                    }
                    // When isSkipIfHeightIsEmpty is true, structures whose Height is null keep it.
                    // All others take the room's value.
                    structure.Height = height;
                }
            }
        }
    }
}

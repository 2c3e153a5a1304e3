/*
 * Holds one load-calculation document as a serializable data-contract object. It carries seasonal
 * climate tables, indoor condition lists, rooms with their attached walls and windows, and zone
 * and room load results. Building-element lists live in containers inherited from RootEntity and
 * are reached through wrapper properties. The Read methods search these lists for the first
 * matching record. The Get methods build on them to work out temperature and humidity differences,
 * ETD and solar values, and per-room sums of sash gap length and draft air volume. Most room
 * calculations come in two overloads: one takes a room ID and scans all RoomStructures, the other
 * works on a structure list the caller supplies.
 */
namespace Belnedex.Brarerex.AcLoad.Model
{
    using Belnedex.CommonEntity;
    using System;
    using System.Runtime.Serialization;
    using Belnedex.CommonEntity.Building;
    using Entity;
    using System.Collections.Generic;

    /// <summary>
    /// データベースドキュメントの情報が格納されているクラスです
    /// </summary>
    [DataContract, Serializable]
    public class AlmDocument : RootEntity<Information, Property, FloorEntity, List<FloorEntity>, EntityContainer<List<FloorEntity>, FloorEntity>, Room, List<Room>, EntityContainer<List<Room>, Room>, Glass, List<Glass>, EntityContainer<List<Glass>, Glass>, Material, List<Material>, EntityContainer<List<Material>, Material>, WindowRoof, List<WindowRoof>, EntityContainer<List<WindowRoof>, WindowRoof>, StructureInfo, List<StructureInfo>, EntityContainer<List<StructureInfo>, StructureInfo>, StructureMaterial, List<StructureMaterial>, EntityContainer<List<StructureMaterial>, StructureMaterial>>
    {

        #region 定数

        /// <summary>  Version 1.0.0.0</summary>
        public static readonly Version FormatVersion1_0_0_0 = new Version("1.0.0.0");
        /// <summary>  Version1.0.1.0</summary>
        public static readonly Version FormatVersion1_0_1_0 = new Version("1.0.1.0");
        /// <summary>  Version1.0.1.0</summary>
        public static readonly Version FormatVersion = FormatVersion1_0_1_0;
        /// <summary>  データ識別子</summary>
        public static readonly string DataID = "Belnedex.Brarerex.AcLoad";

        #endregion

        #region プロパティ
        /// <summary>
        /// Every DataMember below, whether a field or the DesignDistrict auto-property, is written
        /// and read by the data contract serializer. The initializers only give a newly constructed
        /// document empty values, and InitializeDocument restores the same defaults for any member
        /// left null.
        /// </summary>
        [DataMember]
        public Entity.DocumentProperty DocumentProperty = new Entity.DocumentProperty();       //ドキュメント
        [DataMember]
        public Entity.NonDimensionalDayVariationRate NonDimensionalDayVariationRate = new NonDimensionalDayVariationRate();
        [DataMember]
        public DesignDistrict DesignDistrict { get; set; } = new DesignDistrict();
        [DataMember]
        public OutdoorCondition OutdoorCondition = new OutdoorCondition();
        /// <summary>
        /// Hourly outdoor records keyed by season and time index. ReadOutdoorConditionByTime
        /// returns the first match, and the GetRoomDt overloads dereference that match, so each
        /// season and time pair they are asked for must be present here.
        /// </summary>
        [DataMember]
        public List<Entity.OutdoorConditionByTime> OutdoorConditionsByTime = new List<Entity.OutdoorConditionByTime>();
        [DataMember]
        public GlassSurfaceSolarHeatDistrict GlassSurfaceSolarHeatDistrict = new GlassSurfaceSolarHeatDistrict();
        /// <summary>
        /// Keyed by season, glass type and direction; read through ReadGlassSurfaceSolarHeat and
        /// GetGlassIG, which dereference the match without a null check.
        /// </summary>
        [DataMember]
        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeats = new List<GlassSurfaceSolarHeat>();
        [DataMember]
        public SunAngleDistrict SunAngleDistrict = new SunAngleDistrict();
        /// <summary>
        /// Keyed by season and angle type; ReadSunAngle returns the first record with both values
        /// equal.
        /// </summary>
        [DataMember]
        public List<SunAngle> SunAngles = new List<SunAngle>();
        [DataMember]
        public ApparentSunAngleDistrict ApparentSunAngleDistrict = new ApparentSunAngleDistrict();
        /// <summary>
        /// Keyed by season, direction and angle type; GetSunLooksAngleValue dereferences the match,
        /// so the triple it asks for must exist.
        /// </summary>
        [DataMember]
        public List<Entity.ApparentSunAngle> ApparentSunAngles = new List<ApparentSunAngle>();
        [DataMember]
        public EtdDistrict EtdDistrict = new EtdDistrict();
        /// <summary>
        /// Keyed by season, ETD wall type and direction; GetETDValue requires the matching record
        /// to exist.
        /// </summary>
        [DataMember]
        public List<Entity.Etd> Etds = new List<Etd>();
        [DataMember]
        public UndergroundTemperature UndergroundTemp = new UndergroundTemperature();
        [DataMember]
        public List<Entity.IndoorCondition> IndoorConditions = new List<Entity.IndoorCondition>();
        [DataMember]
        public List<Entity.LightingPowerConsumption> LightingPowerConsumptions = new List<LightingPowerConsumption>();
        [DataMember]
        public List<Entity.HumanCalorificValue> HumanCalorificValues = new List<HumanCalorificValue>();
        [DataMember]
        public List<Entity.OfficeMachinePowerConsumption> OfficeMachinePowerConsumptions = new List<OfficeMachinePowerConsumption>();
        /// <summary>
        /// Looked up only by ID through ReadNonAirconNextRoomTemp.
        /// </summary>
        [DataMember]
        public List<Entity.NonAirconNextRoomTemperature> NonAirconNextRoomTemps = new List<Entity.NonAirconNextRoomTemperature>();
        /// <summary>部屋に付属する壁体､窓等に関する情報</summary>
        [DataMember]
        public List<RoomStructure> RoomStructures { get; set; } = new List<RoomStructure>();


        // 以下はゾーン負荷計算書のデータ
        [DataMember]
        public List<Entity.Zone> Zones = new List<Zone>();
        /// <summary>
        /// Looked up by RoomID, not by the load's own ID, through ReadRoomLoad.
        /// </summary>
        [DataMember]
        public List<RoomLoad> RoomLoads = new List<RoomLoad>();
        /// <summary>
        /// Looked up by the entry's own ID, using the zone ID value, through ReadZoneLoad.
        /// </summary>
        [DataMember]
        public List<ZoneLoad> ZoneLoads = new List<ZoneLoad>();

        #endregion

        #region プロパティ (集計値アロー演算子)
        /// <summary>窓材情報</summary>
        public List<Entity.Glass> Glasses { get { return this.GlassContainer.Items; } set { this.GlassContainer.Items = value; } }
        /// <summary>材料情報</summary>
        public List<Entity.Material> Materials { get { return this.WallMaterialContainer.Items; } set { this.WallMaterialContainer.Items = value; } }
        /// <summary>窓屋根情報</summary>
        public List<Entity.WindowRoof> WindowRoofs { get { return this.GlassRoofContainer.Items; } set { this.GlassRoofContainer.Items = value; } }
        /// <summary>壁体情報</summary>
        public List<Entity.StructureInfo> Structures { get { return this.WallContainer.Items; } set { this.WallContainer.Items = value; } }
        /// <summary>壁体構成材料情報</summary>
        public List<Entity.StructureMaterial> StructureMaterials { get { return this.WallStructureContainer.Items; } set { this.WallStructureContainer.Items = value; } }
        /// <summary>全ての室情報</summary>
        public List<Entity.Room> Rooms { get { return this.RoomContainer.Items; } set { this.RoomContainer.Items = value; } }
        #endregion

        #region メソッド
        /// <summary>コンストラクタ</summary>
        public AlmDocument()
        {
            // The constructor creates the base class members. The wrapper properties Glasses,
            // Materials, WindowRoofs, Structures, StructureMaterials and Rooms dereference these
            // containers, so the containers must exist before any wrapper is used. A document
            // produced by DataContractSerializer skips this constructor, so InitializeDocument
            // recreates any container still null.
            this.Information = new Entity.Information();
            this.BuildingInfo = new Entity.Property();
            this.GlassContainer = new EntityContainer<List<Entity.Glass>, Entity.Glass>();
            this.WallMaterialContainer = new EntityContainer<List<Entity.Material>, Entity.Material>();
            this.GlassRoofContainer = new EntityContainer<List<Entity.WindowRoof>, Entity.WindowRoof>();
            this.WallContainer = new EntityContainer<List<Entity.StructureInfo>, Entity.StructureInfo>();
            this.WallStructureContainer = new EntityContainer<List<Entity.StructureMaterial>, Entity.StructureMaterial>();
            this.RoomContainer = new EntityContainer<List<Entity.Room>, Entity.Room>();
        }

        /// <summary>
        /// 室外気象条件の取得
        /// </summary>
        /// <param name="season"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public Entity.OutdoorConditionByTime ReadOutdoorConditionByTime(SeasonType season, int timeIndex)
        {
            // List.Find returns the first record whose season and time index both match, or null
            // when none does. If records are duplicated, only the earliest is ever returned.
            return this.OutdoorConditionsByTime.Find((Entity.OutdoorConditionByTime x) =>
            {
                return x.Season == season && x.TimeIndex == timeIndex;
            });
        }
        /// <summary>
        /// ガラスの面積当たりの相当日射量を取得
        /// </summary>
        /// <param name="season"></param>
        /// <param name="glassType"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public Entity.GlassSurfaceSolarHeat ReadGlassSurfaceSolarHeat(SeasonType season, GlassType glassType, DirectionTypes direction)
        {
            // All three keys must match. The result is null when no record fits, and GetGlassIG
            // dereferences it without checking.
            return this.GlassSurfaceSolarHeats.Find((Entity.GlassSurfaceSolarHeat x) =>
            {
                return x.Season == season && x.GlassType == glassType && x.Direction == direction;
            });
        }
        /// <summary>
        /// 太陽位置情報を取得
        /// </summary>
        /// <param name="season"></param>
        /// <param name="angleType"></param>
        /// <returns></returns>
        public Entity.SunAngle ReadSunAngle(SeasonType season, SunAngleType angleType)
        {
            // Returns the first record matching season and angle type, or null.
            return this.SunAngles.Find((Entity.SunAngle x) =>
            {
                return x.Season == season && x.AngleType == angleType;
            });
        }
        /// <summary>
        /// 見掛け太陽位置情報を取得
        /// </summary>
        /// <param name="season"></param>
        /// <param name="direction"></param>
        /// <param name="angleType"></param>
        /// <returns></returns>
        public Entity.ApparentSunAngle ReadApparentSunAngle(SeasonType season, DirectionTypes direction, ApparentSunAngleType angleType)
        {
            // Returns the first record matching season, direction and angle type, or null when the
            // table lacks that combination.
            return this.ApparentSunAngles.Find((Entity.ApparentSunAngle x) =>
            {
                return x.Season == season && x.Direction == direction && x.AngleType == angleType;
            });
        }
        /// <summary>
        /// ETD情報を取得
        /// </summary>
        /// <param name="season"></param>
        /// <param name="wallType"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public Entity.Etd ReadEtd(SeasonType season, ETDWallType wallType, DirectionTypes direction)
        {
            // Returns the first record matching season, wall type and direction. GetETDValue calls
            // Value on the result directly, so a null here surfaces there.
            return this.Etds.Find((Entity.Etd x) =>
            {
                return x.Season == season && x.WallType == wallType && x.Direction == direction;
            });
        }
        /// <summary>
        /// 非空調隣接温度を取得
        /// </summary>
        /// <param name="nonAirconNextRoomTempID"></param>
        /// <returns></returns>
        public Entity.NonAirconNextRoomTemperature ReadNonAirconNextRoomTemp(int nonAirconNextRoomTempID)
        {
            // Matches on ID only, so if IDs repeat, the earliest entry wins.
            return this.NonAirconNextRoomTemps.Find((Entity.NonAirconNextRoomTemperature x) =>
            {
                return x.ID == nonAirconNextRoomTempID;
            });
        }
        /// <summary>
        /// 窓屋根の取得
        /// </summary>
        /// <param name="windowRoofID"></param>
        /// <returns></returns>
        public Entity.WindowRoof ReadWindowRoof(int windowRoofID)
        {
            // Searches GlassRoofContainer.Items through the WindowRoofs wrapper and returns null
            // for an unknown ID.
            return WindowRoofs.Find(x => x.ID == windowRoofID);
        }
        /// <summary>
        /// 壁体を読込
        /// </summary>
        /// <param name="structureID"></param>
        /// <returns></returns>
        public Entity.StructureInfo ReadStructure(int structureID)
        {
            // Searches WallContainer.Items through the Structures wrapper and returns null when no
            // structure has this ID.
            return Structures.Find(x => x.ID == structureID);
        }

        /// <summary>
        /// Rooms reads RoomContainer.Items. The draft-volume and ID-based GetRoomDt and GetRoomDx
        /// methods dereference this result, so the room ID they pass must exist.
        /// </summary>
        public Room ReadRoom(int roomID) { return this.Rooms.Find(x => x.ID == roomID); }
        public RoomLoad ReadRoomLoad(int roomID) { return this.RoomLoads.Find(x => x.RoomID == roomID); }
        /// <summary>
        /// Uses a two-part key: the room and the structure's display order within that room.
        /// </summary>
        public RoomStructure ReadRoomStructure(int roomID, int viewOrder) { return this.RoomStructures.Find(x => x.RoomID == roomID && x.ViewOrder == viewOrder); }
        /// <summary>
        /// Overload by arity: this form matches the structure's own ID instead of RoomID plus
        /// ViewOrder.
        /// </summary>
        public RoomStructure ReadRoomStructure(int roomStructureID) { return this.RoomStructures.Find(x => x.ID == roomStructureID); }
        public Zone ReadZone(int zoneID) { return this.Zones.Find(x => x.ID == zoneID); }
        public ZoneLoad ReadZoneLoad(int zoneID) { return this.ZoneLoads.Find(x => x.ID == zoneID); }

        /// <summary>
        /// 室の温度差を計算
        /// </summary>
        /// <param name="roomID"></param>
        /// <param name="season"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal GetRoomDt(int roomID, SeasonType season, int timeIndex)
        {
            //室外･室間差温度
            decimal? ODB = this.ReadOutdoorConditionByTime(season, timeIndex).DB ?? decimal.Zero;
            // Both the outdoor record and the room must exist, because each lookup result is
            // dereferenced at once. Only a null DB or a null corrected indoor value falls back to
            // zero. Summer returns outdoor minus room, and every other season returns room minus
            // outdoor. So summer at 33.0 outside and 26.0 inside gives 7.0, while a non-summer
            // case at 0.0 outside and 22.0 inside gives 22.0.
            decimal? RDB = this.ReadRoom(roomID).IndoorConditionCorrectedDB(season) ?? decimal.Zero;

            //室の温度差を計算
            if (season == SeasonType.Summer)
                return (ODB.Value - RDB.Value);
            else
                return (RDB.Value - ODB.Value);
        }

        /// <summary>
        /// 湿度差を計算
        /// </summary>
        /// <param name="roomID"></param>
        /// <param name="season"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal GetRoomDx(int roomID, SeasonType season, int timeIndex)
        {
            //室外･室間差絶対湿度
            decimal? ODX = this.OutdoorCondition.X(season, timeIndex) ?? decimal.Zero;
            // Unlike GetRoomDt, the outdoor value comes from OutdoorCondition.X rather than from
            // the OutdoorConditionsByTime list. The sign rule is the same: summer at 0.0180
            // outside and 0.0105 inside gives 0.0075, and other seasons subtract outdoor from
            // room.
            decimal? RDX = this.ReadRoom(roomID).IndoorConditionCorrectedX(season) ?? decimal.Zero;

            //室の絶対湿度差を計算
            if (season == SeasonType.Summer)
                return (ODX.Value - RDX.Value);
            else
                return (RDX.Value - ODX.Value);
        }


        /// <summary>
        /// ETD値取得
        /// </summary>
        /// <param name="season"></param>
        /// <param name="wallType"></param>
        /// <param name="direction"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal GetETDValue(SeasonType season, ETDWallType wallType, DirectionTypes direction, int timeIndex)
        {
            decimal? etd = this.ReadEtd(season, wallType, direction).Value(timeIndex);
            if (etd.HasValue) return etd.Value;
            return decimal.Zero;
        }

        /// <summary>
        /// 見掛太陽位置 取得
        /// </summary>
        /// <param name="season"></param>
        /// <param name="direction"></param>
        /// <param name="apparentSunAngle"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal? GetSunLooksAngleValue(SeasonType season, DirectionTypes direction, ApparentSunAngleType apparentSunAngle, int timeIndex)
        {
            // Unlike GetETDValue, a null value at the time index is passed through unchanged. The
            // apparent sun angle record itself must exist.
            return this.ReadApparentSunAngle(season, direction, apparentSunAngle).Value(timeIndex);
        }

        /// <summary>
        /// 窓複層間日射(ｶｰﾃﾝ無)取得
        /// </summary>
        /// <param name="season"></param>
        /// <param name="glass"></param>
        /// <param name="direction"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal? GetGlassIG(SeasonType season, GlassType glass, DirectionTypes direction, int timeIndex)
        {
            // Passes null through like GetSunLooksAngleValue. The matching glass record must
            // exist, since Value is called on it directly.
            return this.ReadGlassSurfaceSolarHeat(season, glass, direction).Value(timeIndex);
        }

        /// <summary>
        /// SG値 取得
        /// </summary>
        /// <param name="windowRoofID"></param>
        /// <param name="direction"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal? GetSG(int windowRoofID, DirectionTypes direction, int timeIndex)
        {
            // The window roof with this ID must exist because its RoofSG list is searched
            // directly. Only a missing entry for the direction and time index leads to the null
            // return below.
            WindowRoofSG sg = WindowRoofs.Find(x => x.ID == windowRoofID).RoofSG.Find(x => x.Direction == direction && x.TimeIndex == timeIndex);
            if (sg == null) return null;
            return sg.SG;
        }

        /// <summary>
        /// 指定した部屋が指定した方位の外壁を持つ場合 true を返す
        /// </summary>
        /// <param name="roomID"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public Boolean IsRoomWallDirection(int roomID, DirectionTypes? direction, Boolean hullOnly = true)
        {
            // 躯体の外皮面
            if (hullOnly)
            {
                // With hullOnly, only enabled Wall or WindowGlass structures of the room facing
                // the direction count. Otherwise any enabled structure of the room in that
                // direction is enough.
                if (RoomStructures.Exists(x => x.RoomID == roomID && x.Direction == direction && x.IsEnabled && (x.StructureType == ComponentTypes.Wall || x.StructureType == ComponentTypes.WindowGlass))) return true;
            }
            else
            {
                if (RoomStructures.Exists(x => x.RoomID == roomID && x.Direction == direction && x.IsEnabled)) return true;
            }
            return false;
        }

        /// <summary>
        /// 指定した部屋の合計すきま長さを求める
        /// </summary>
        /// <param name="roomID"></param>
        /// <param name="season"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public decimal GetDraftSashSpaceTotal(int roomID, SeasonType season, DirectionTypes? direction = null)
        {
            // Sums Total over the room's WindowGlass structures whose CalcCategory is true for the
            // season. This overload does not test IsEnabled. A null direction includes every
            // direction, and a null Total adds zero, so windows with Totals of 4.0 and null give
            // 4.0.
            decimal Total = decimal.Zero;
            foreach (RoomStructure structure in this.RoomStructures)
            {
                if (structure.RoomID != roomID) continue;
                if (structure.StructureType != ComponentTypes.WindowGlass) continue;
                if (structure.CalcCategory(season) == false) continue;
                if (direction != null && structure.Direction != direction) continue;
                Total += structure.Total == null ? decimal.Zero : structure.Total.Value;
            }
            return Total;
        }

        /// <summary>
        /// 指定した部屋の合計すきま風量を求める
        /// </summary>
        /// <param name="roomID"></param>
        /// <param name="season"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public decimal GetDraftSashWindVolume(int roomID, SeasonType season, DirectionTypes? direction = null, Boolean realCalc = false)
        {
            decimal Volume = decimal.Zero;
            // The room must exist. When its sash calculation category is NoCalc, zero is returned
            // before any structure is examined, whatever the other arguments.
            if (this.ReadRoom(roomID).DraftLoadSashCalcCategory == SashVolumeType.NoCalc) return Volume;

            foreach (RoomStructure structure in this.RoomStructures)
            {
                if (structure.RoomID != roomID) continue;
                // Unlike GetDraftSashSpaceTotal, disabled structures are skipped here.
                if (structure.IsEnabled == false) continue;
                if (structure.StructureType != ComponentTypes.WindowGlass) continue;
                if (structure.CalcCategory(season) == false) continue;
                if (direction != null && structure.Direction != direction) continue;
                // Without realCalc, each qualifying window adds its stored AirVolume for the
                // season, and a null AirVolume adds nothing.
                if (realCalc == false)
                {
                    if (structure.AirVolume(season) != null)
                        Volume += structure.AirVolume(season).Value;
                }
                else
                {
                    // With realCalc, a nonzero per-area rate is multiplied by Total, so Total 3.0
                    // at rate 2.5 adds 7.5. A null or zero rate falls back to the stored
                    // AirVolume, such as 12.0, and a rate with a null Total adds nothing.
                    decimal AirVolumePerArea = structure.AirVolumePerArea(season) == null ? decimal.Zero : structure.AirVolumePerArea(season).Value;

                    if (AirVolumePerArea != decimal.Zero)
                    {
                        if (structure.Total != null)
                            Volume += structure.Total.Value * AirVolumePerArea;
                    }
                    else
                    {
                        if (structure.AirVolume(season) != null)
                            Volume += structure.AirVolume(season).Value;
                    }
                }
            }
            return Volume;
        }

        #region ゾーン負荷計算 Water

        /// <summary>
        /// 室の温度差を計算
        /// </summary>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal GetRoomDt(Room room, SeasonType season, int timeIndex)
        {
            //室外･室間差温度
            decimal? ODB = this.ReadOutdoorConditionByTime(season, timeIndex).DB ?? decimal.Zero;
            // Same arithmetic as the room-ID overload, but takes the Room directly, so no room
            // lookup is needed. The outdoor record for the season and time index must still exist.
            decimal? RDB = room.IndoorConditionCorrectedDB(season) ?? decimal.Zero;

            //室の温度差を計算
            if (season == SeasonType.Summer)
                return (ODB.Value - RDB.Value);
            else
                return (RDB.Value - ODB.Value);
        }

        /// <summary>
        /// 湿度差を計算
        /// </summary>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal GetRoomDx(Room room, SeasonType season, int timeIndex)
        {
            //室外･室間差絶対湿度
            decimal? ODX = this.OutdoorCondition.X(season, timeIndex) ?? decimal.Zero;
            // Same as the ID-based GetRoomDx: outdoor humidity from OutdoorCondition.X, with the
            // sign chosen by season.
            decimal? RDX = room.IndoorConditionCorrectedX(season) ?? decimal.Zero;

            //室の絶対湿度差を計算
            if (season == SeasonType.Summer)
                return (ODX.Value - RDX.Value);
            else
                return (RDX.Value - ODX.Value);
        }

        /// <summary>
        /// 方位が存在する場合 true を返す
        /// </summary>
        /// <param name="structures"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public Boolean IsRoomWallDirection(List<RoomStructure> structures, DirectionTypes? direction, Boolean hullOnly = true)
        {
            // 躯体の外皮面
            if (hullOnly)
            {
                // The structures are used as given: neither RoomID nor IsEnabled is tested, so the
                // caller decides which structures the list holds.
                if (structures.Exists(x => x.Direction == direction && (x.StructureType == ComponentTypes.Wall || x.StructureType == ComponentTypes.WindowGlass)))
                {
                    return true;
                }
            }
            else
            {
                // Without hullOnly, any structure in the list facing the direction gives true,
                // whatever its type.
                if (structures.Exists(x => x.Direction == direction))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// すきま長さを求める
        /// </summary>
        /// <param name="structures"></param>
        /// <param name="season"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public decimal GetDraftSashSpaceTotal(List<RoomStructure> structures, SeasonType season, DirectionTypes? direction = null)
        {
            decimal Total = decimal.Zero;
            foreach (RoomStructure structure in structures)
            {
                // Same filters as the room-ID overload except the RoomID test: WindowGlass only,
                // CalcCategory true for the season, optional direction, and null Total counted as
                // zero.
                if (structure.StructureType != ComponentTypes.WindowGlass) continue;
                if (structure.CalcCategory(season) == false) continue;
                if (direction != null && structure.Direction != direction) continue;
                Total += structure.Total == null ? decimal.Zero : structure.Total.Value;
            }
            return Total;
        }

        /// <summary>
        /// すきま風量を求める
        /// </summary>
        /// <param name="structures"></param>
        /// <param name="season"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public decimal GetDraftSashWindVolume(List<RoomStructure> structures, SeasonType season, DirectionTypes? direction = null, Boolean realCalc = false)
        {
            decimal Volume = decimal.Zero;
            // A null or empty list yields zero before any room lookup, so structures[0] below is
            // always valid.
            if (structures == null || structures.Count <= 0) return Volume;
            // Only the first structure's room decides whether the whole list is skipped as NoCalc,
            // and that room must exist.
            if (this.ReadRoom(structures[0].RoomID).DraftLoadSashCalcCategory == SashVolumeType.NoCalc) return Volume;

            foreach (RoomStructure structure in structures)
            {
                // Neither RoomID nor IsEnabled is checked here, unlike the room-ID overload, which
                // skips disabled structures.
                if (structure.StructureType != ComponentTypes.WindowGlass) continue;
                if (structure.CalcCategory(season) == false) continue;
                if (direction != null && structure.Direction != direction) continue;
                // The same two volume rules as the room-ID overload: stored AirVolume without
                // realCalc, or Total times the per-area rate with AirVolume as the fallback when
                // the rate is zero or null.
                if (realCalc == false)
                {
                    if (structure.AirVolume(season) != null)
                        Volume += structure.AirVolume(season).Value;
                }
                else
                {
                    decimal AirVolumePerArea = structure.AirVolumePerArea(season) == null ? decimal.Zero : structure.AirVolumePerArea(season).Value;

                    if (AirVolumePerArea != decimal.Zero)
                    {
                        if (structure.Total != null)
                            Volume += structure.Total.Value * AirVolumePerArea;
                    }
                    else
                    {
                        if (structure.AirVolume(season) != null)
                            Volume += structure.AirVolume(season).Value;
                    }
                }
            }
            return Volume;
        }
        #endregion
        /// <summary>
        /// ゾーン初期化
        /// </summary>
        public void InitializeZones()
        {
            // Discards all existing zones and builds a two-level default tree: a root with
            // ParentID 0 and one child whose ParentID points at the root's ID 1.
            this.Zones = new List<Zone>();
            var root = new Zone();
            root.ID = 1;
            root.ViewOrder = 1;
            root.ParentID = 0;
            root.Name = "建物集計";
            root.RoomLoadTotalCategory = RoomLoadTotalType.All;
            // Called separately for each zone, so each of the two zones receives its own call's
            // result.
            root.OtherTotalDirections = Belnedex.Brarerex.AcLoad.Common.Constant.InitializeOtherDirections();
            this.Zones.Add(root);

            var sys1 = new Zone();
            sys1.ID = 2;
            sys1.ViewOrder = 2;
            sys1.ParentID = 1;
            sys1.Name = "系統 1";
            // Copies the root's total category by reading Zones[0]. This works because the list
            // was just recreated and the root was added first.
            sys1.RoomLoadTotalCategory = this.Zones[0].RoomLoadTotalCategory;
            sys1.OtherTotalDirections = Belnedex.Brarerex.AcLoad.Common.Constant.InitializeOtherDirections();
            this.Zones.Add(sys1);
        }

        /// <summary>
        /// 参照型に初期化
        /// </summary>
        public void InitializeDocument()
        {
            // Field initializers and constructors do not run when DataContractSerializer creates
            // an instance, so members missing from the stored data stay null. Each line here
            // recreates one such member, including the base class containers the wrapper
            // properties depend on. Members that already hold values, even empty lists, are left
            // untouched, and the Zones tree is not rebuilt.
            if (this.Information == null) this.Information = new Entity.Information();
            if (this.BuildingInfo == null) this.BuildingInfo = new Entity.Property();
            if (this.DocumentProperty == null) this.DocumentProperty = new Entity.DocumentProperty();
            if (this.NonDimensionalDayVariationRate == null) this.NonDimensionalDayVariationRate = new NonDimensionalDayVariationRate();
            if (this.DesignDistrict == null) this.DesignDistrict = new DesignDistrict();
            if (this.OutdoorCondition == null) this.OutdoorCondition = new OutdoorCondition();
            if (this.OutdoorConditionsByTime == null) this.OutdoorConditionsByTime = new List<Entity.OutdoorConditionByTime>();
            if (this.GlassSurfaceSolarHeatDistrict == null) this.GlassSurfaceSolarHeatDistrict = new GlassSurfaceSolarHeatDistrict();
            if (this.GlassSurfaceSolarHeats == null) this.GlassSurfaceSolarHeats = new List<GlassSurfaceSolarHeat>();
            if (this.SunAngleDistrict == null) this.SunAngleDistrict = new SunAngleDistrict();
            if (this.SunAngles == null) this.SunAngles = new List<SunAngle>();
            if (this.ApparentSunAngleDistrict == null) this.ApparentSunAngleDistrict = new ApparentSunAngleDistrict();
            if (this.ApparentSunAngles == null) this.ApparentSunAngles = new List<ApparentSunAngle>();
            if (this.EtdDistrict == null) this.EtdDistrict = new EtdDistrict();
            if (this.Etds == null) this.Etds = new List<Etd>();
            if (this.UndergroundTemp == null) this.UndergroundTemp = new UndergroundTemperature();
            if (this.IndoorConditions == null) this.IndoorConditions = new List<Entity.IndoorCondition>();
            if (this.LightingPowerConsumptions == null) this.LightingPowerConsumptions = new List<LightingPowerConsumption>();
            if (this.HumanCalorificValues == null) this.HumanCalorificValues = new List<HumanCalorificValue>();
            if (this.OfficeMachinePowerConsumptions == null) this.OfficeMachinePowerConsumptions = new List<OfficeMachinePowerConsumption>();
            if (this.NonAirconNextRoomTemps == null) this.NonAirconNextRoomTemps = new List<Entity.NonAirconNextRoomTemperature>();
            if (this.GlassContainer == null) this.GlassContainer = new EntityContainer<List<Entity.Glass>, Entity.Glass>();
            if (this.WallMaterialContainer == null) this.WallMaterialContainer = new EntityContainer<List<Entity.Material>, Entity.Material>();
            if (this.GlassRoofContainer == null) this.GlassRoofContainer = new EntityContainer<List<Entity.WindowRoof>, Entity.WindowRoof>();
            if (this.WallContainer == null) this.WallContainer = new EntityContainer<List<Entity.StructureInfo>, Entity.StructureInfo>();
            if (this.WallStructureContainer == null) this.WallStructureContainer = new EntityContainer<List<Entity.StructureMaterial>, Entity.StructureMaterial>();
            if (this.RoomContainer == null) this.RoomContainer = new EntityContainer<List<Entity.Room>, Entity.Room>();
            if (this.RoomStructures == null) this.RoomStructures = new List<RoomStructure>();
            if (this.Zones == null) this.Zones = new List<Zone>();
            if (this.RoomLoads == null) this.RoomLoads = new List<RoomLoad>();
            if (this.ZoneLoads == null) this.ZoneLoads = new List<ZoneLoad>();
            var x = this.Uid;
        }
        #endregion

    }
}

/*
 * Holds one air-conditioning load calculation document: design-district and climate tables,
 * indoor-condition and equipment lists, rooms with their wall and glass parts, zones, and the
 * calculated room and zone loads, which are marked IgnoreDataMember and kept out of the serialized
 * body. The Read methods find rows in these lists by season, direction, time index or ID. The Get
 * methods turn those rows into the numbers a calculation needs, such as temperature and humidity
 * differences and window air volumes. SaveFileForApp strips read-only rows, renumbers view orders
 * and writes RoomStructures and the results as numbered JSON batches beside the base file, then
 * puts deep copies back into the live lists. LoadFileForApp merges the RoomStructure batches back
 * in and empties the results. InitializeDocument replaces any null member with an empty one; most
 * other methods use the lists and containers without null checks.
 */
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// 負荷計算書ドキュメント
    /// </summary>
    [Serializable, DataContract]
    public class AlmDocument : RootEntity<Entity.Information, Entity.Property, FloorEntity, List<FloorEntity>, EntityContainer<List<FloorEntity>, FloorEntity>, Entity.Room, List<Room>, EntityContainer<List<Room>, Room>, Entity.Glass, List<Glass>, EntityContainer<List<Glass>, Glass>, Entity.Material, List<Material>, EntityContainer<List<Material>, Material>, Entity.WindowRoof, List<WindowRoof>, EntityContainer<List<WindowRoof>, WindowRoof>, Entity.StructureInfo, List<StructureInfo>, EntityContainer<List<StructureInfo>, StructureInfo>, Entity.StructureMaterial, List<StructureMaterial>, EntityContainer<List<StructureMaterial>, StructureMaterial>>
    {
        /// <summary>
        /// データID
        /// </summary>
        public static readonly string DataID = "Belnedex.Brarerex.AcLoad7";
        /// <summary>
        /// 最初に保存されたときのファイルフォーマットバージョン。
        /// ファイルフォーマットのバージョンは、このバージョンを基準に保存、保読み込みされる。
        /// </summary>
        public static readonly Version BaseFormatVersion = new Version(3, 0, 0, 0);
        /// <summary>
        /// 現在のファイルフォーマットバージョン。
        /// </summary>
        public static readonly Version CurrentFormatVersion = new Version(3, 0, 1, 0);
        /// <summary>
        /// プログラムバージョンの初期値
        /// </summary>
        public static readonly Version ProgramVersion0_0_0_0 = new Version(0, 0, 0, 0);
        /// <summary>
        /// 通過率が有効になったプログラムバージョン
        /// </summary>
        public static readonly Version ProgramVersioPassingRate = new Version(6, 0, 11, 0);

        /// <summary>
        /// ドキュメントプロパティ
        /// </summary>
        [DataMember]
        public Entity.DocumentProperty DocumentProperty = new Entity.DocumentProperty();
        /// <summary>
        /// 設計地域
        /// </summary>
        [DataMember]
        public Entity.DesignDistrict DesignDistrict { get; set; } = new Entity.DesignDistrict();

        /// <summary>
        /// 外気条件
        /// </summary>
        [DataMember]
        public Entity.OutdoorCondition OutdoorCondition = new Entity.OutdoorCondition();
        /// <summary>
        /// 外気条件別
        /// </summary>
        [DataMember]
        public List<Entity.OutdoorConditionByTime> OutdoorConditionsByTime = new List<Entity.OutdoorConditionByTime>();

        /// <summary>
        /// ガラス面日射熱取得
        /// </summary>
        [DataMember]
        public Entity.GlassSurfaceSolarHeatDistrict GlassSurfaceSolarHeatDistrict = new Entity.GlassSurfaceSolarHeatDistrict();
        /// <summary>
        /// ガラス面日射熱取得
        /// </summary>
        [DataMember]
        public List<Entity.GlassSurfaceSolarHeat> GlassSurfaceSolarHeats = new List<Entity.GlassSurfaceSolarHeat>();

        /// <summary>
        /// 太陽位置
        /// </summary>
        [DataMember]
        public Entity.SunAngleDistrict SunAngleDistrict = new Entity.SunAngleDistrict();
        /// <summary>
        /// 太陽位置
        /// </summary>
        [DataMember]
        public List<Entity.SunAngle> SunAngles = new List<Entity.SunAngle>();

        /// <summary>
        /// 相当太陽位置
        /// </summary>
        [DataMember]
        public Entity.ApparentSunAngleDistrict ApparentSunAngleDistrict = new Entity.ApparentSunAngleDistrict();
        /// <summary>
        /// 相当太陽位置
        /// </summary>
        [DataMember]
        public List<Entity.ApparentSunAngle> ApparentSunAngles = new List<Entity.ApparentSunAngle>();

        /// <summary>
        /// 貫流熱取得
        /// </summary>
        [DataMember]
        public Entity.EtdDistrict EtdDistrict = new Entity.EtdDistrict();
        /// <summary>
        /// 貫流熱取得
        /// </summary>
        [DataMember]
        public List<Entity.Etd> Etds = new List<Entity.Etd>();

        /// <summary>
        /// 地中温度
        /// </summary>
        [DataMember]
        public Entity.UndergroundTemperature UndergroundTemp = new Entity.UndergroundTemperature();

        /// <summary>
        /// 内部条件
        /// </summary>
        [DataMember]
        public List<Entity.IndoorCondition> IndoorConditions = new List<Entity.IndoorCondition>();

        /// <summary>
        /// 照明器具
        /// </summary>
        [DataMember]
        public List<Entity.LightingPowerConsumption> LightingPowerConsumptions = new List<Entity.LightingPowerConsumption>();

        /// <summary>
        /// 人体発熱
        /// </summary>
        [DataMember]
        public List<Entity.HumanCalorificValue> HumanCalorificValues = new List<Entity.HumanCalorificValue>();

        /// <summary>
        /// 事務用機器
        /// </summary>
        [DataMember]
        public List<Entity.OfficeMachinePowerConsumption> OfficeMachinePowerConsumptions = new List<Entity.OfficeMachinePowerConsumption>();

        /// <summary>
        /// 非冷房隣室平均気温の差
        /// </summary>
        [DataMember]
        public List<Entity.NonAirconNextRoomTemperature> NonAirconNextRoomTemps = new List<Entity.NonAirconNextRoomTemperature>();

        /// <summary>
        /// 室内条件グループ
        /// </summary>
        [DataMember]
        public List<Entity.IndoorConditionGroup> IndoorConditionGroup = new List<Entity.IndoorConditionGroup>();

        /// <summary>
        /// 躯体ガラス
        /// </summary>
        [DataMember]
        public List<Entity.RoomStructure> RoomStructures { get; set; } = new List<Entity.RoomStructure>();

        /// <summary>
        /// ゾーン
        /// </summary>
        [DataMember]
        public List<Entity.Zone> Zones = new List<Entity.Zone>();

        /// <summary>
        /// 各室の計算結果
        /// </summary>
        [IgnoreDataMember]
        public List<Entity.RoomLoad> RoomLoads = new List<Entity.RoomLoad>();

        /// <summary>
        /// 各ゾーンの計算結果
        /// </summary>
        [IgnoreDataMember]
        public List<Entity.ZoneLoad> ZoneLoads = new List<Entity.ZoneLoad>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AlmDocument()
            : base()
        {
            // After the base constructor, the information object and every container are replaced
            // with fresh empty ones, so each list property below has a backing container from the
            // moment of construction.
            Information = new Information();
            // BuildingInfo starts with DesignOutdoorAir set to 100. When InitializeDocument finds
            // BuildingInfo null, it creates a Property without setting that value, so the two
            // paths can leave different defaults.
            BuildingInfo = new Entity.Property { DesignOutdoorAir = 100 };
            GlassContainer = new EntityContainer<List<Glass>, Glass>();
            WallMaterialContainer = new EntityContainer<List<Material>, Material>();
            GlassRoofContainer = new EntityContainer<List<WindowRoof>, WindowRoof>();
            WallContainer = new EntityContainer<List<StructureInfo>, StructureInfo>();
            WallStructureContainer = new EntityContainer<List<StructureMaterial>, StructureMaterial>();
            RoomContainer = new EntityContainer<List<Room>, Room>();
        }

        /// <summary>
        /// ガラス一覧.
        /// </summary>
        public List<Entity.Glass> Glasses
        {
            get
            {
                // Glasses is a view over GlassContainer.Items, not a separate list. Adding to or
                // removing from it changes the container's list, and reading it while
                // GlassContainer is null throws NullReferenceException.
                return this.GlassContainer.Items;
            }

            set
            {
                // Assigning replaces only the container's list; the container object stays the
                // same, so code holding GlassContainer sees the new list.
                this.GlassContainer.Items = value;
            }
        }

        /// <summary>
        /// 壁材料一覧.
        /// </summary>
        public List<Entity.Material> Materials
        {
            get
            {
                // Backed by WallMaterialContainer. BeforeSave removes read-only materials through
                // this list, which edits the container that AfterSave later swaps for its copy.
                return this.WallMaterialContainer.Items;
            }

            set
            {
                this.WallMaterialContainer.Items = value;
            }
        }

        /// <summary>
        /// 二重窓屋根一覧.
        /// </summary>
        public List<Entity.WindowRoof> WindowRoofs
        {
            get
            {
                // Backed by GlassRoofContainer; ReadWindowRoof and GetSG search this list by ID.
                return this.GlassRoofContainer.Items;
            }

            set
            {
                this.GlassRoofContainer.Items = value;
            }
        }

        /// <summary>
        /// 壁体一覧
        /// </summary>
        public List<Entity.StructureInfo> Structures
        {
            get
            {
                // Backed by WallContainer. ReadStructure searches it by ID, and BeforeSave
                // renumbers its ViewOrder without restoring the old values afterwards.
                return this.WallContainer.Items;
            }

            set
            {
                this.WallContainer.Items = value;
            }
        }

        /// <summary>
        /// 壁構成一覧
        /// </summary>
        public List<Entity.StructureMaterial> StructureMaterials
        {
            get
            {
                // Backed by WallStructureContainer. BeforeSave numbers these rows per run of equal
                // WallID, so the order of this list decides the numbering.
                return this.WallStructureContainer.Items;
            }

            set
            {
                this.WallStructureContainer.Items = value;
            }
        }

        /// <summary>
        /// 室一覧
        /// </summary>
        public List<Entity.Room> Rooms
        {
            get
            {
                // Backed by RoomContainer. ReadRoom and the draft-volume methods find rooms here
                // by ID, while the document-level RoomStructures list holds the rows that
                // GetDraftSashSpaceTotal filters by RoomID.
                return this.RoomContainer.Items;
            }

            set
            {
                this.RoomContainer.Items = value;
            }
        }

        /// <summary>
        /// プログラムバージョンが設定されているか？
        /// </summary>
        public bool IsExistProgramVersion()
        {
            if (Information.ProgramVersion == null)
            {
                Information.ProgramVersion = new Version(0, 0, 0, 0);
                return false;
            }

            if (this.Information.ProgramVersion == ProgramVersion0_0_0_0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// プログラムのバージョンがVer.6.0.11.0以降か
        /// </summary>
        /// <returns></returns>
        public bool IsProgramVersionPassingRate()
        {
            // A null version counts as older than the threshold. Unlike IsExistProgramVersion,
            // this method does not write a default back into Information.
            if (Information.ProgramVersion == null) return false;

            //初めて有効になったバージョン=プログラムVer.6.0.11.0
            if (Information.ProgramVersion >= ProgramVersioPassingRate)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 設計地域IDがすべて初期値かどうか確認
        /// </summary>
        public bool IsExistDistrictID()
        {
            // Returns false only when all six district IDs are 0. One nonzero ID, e.g.
            // EtdDistrictID 3 with the rest 0, makes the result true. DesignDistrict must be
            // non-null here; InitializeDocument replaces it when it is null.
            if (this.DesignDistrict.OutdoorConditionID == 0 &&
                this.DesignDistrict.GlassSurfaceSolarHeatDistrictID == 0 &&
                this.DesignDistrict.SunAngleDistrictID == 0 &&
                this.DesignDistrict.ApparentSunAngleDistrictID == 0 &&
                this.DesignDistrict.EtdDistrictID == 0 &&
                this.DesignDistrict.UndergroundTempID == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 引数の設計地域IDが当図面のすべての設計地域IDと一致したか
        /// </summary>
        public bool IsMatchDesignDistrictIDs(DesignDistrict designDistrict)
        {
            // All six IDs must be equal for true, and one differing ID gives false. The argument
            // must not be null, because its IDs are read directly.
            if (this.DesignDistrict.OutdoorConditionID == designDistrict.OutdoorConditionID &&
               this.DesignDistrict.GlassSurfaceSolarHeatDistrictID == designDistrict.GlassSurfaceSolarHeatDistrictID &&
               this.DesignDistrict.SunAngleDistrictID == designDistrict.SunAngleDistrictID &&
               this.DesignDistrict.ApparentSunAngleDistrictID == designDistrict.ApparentSunAngleDistrictID &&
               this.DesignDistrict.EtdDistrictID == designDistrict.EtdDistrictID &&
               this.DesignDistrict.UndergroundTempID == designDistrict.UndergroundTempID)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 外気条件別クラスを返す
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="timeIndex">時刻番号</param>
        /// <param name="isAllTimeAircon">全時間であるか</param>
        /// <returns>外気条件</returns>
        public Entity.OutdoorConditionByTime ReadOutdoorConditionByTime(SeasonType season, int timeIndex, bool isAllTimeAircon = false)
        {
            //全外気負荷の室で冬期の場合、全時刻のデータを返す（全時刻トライアルの時刻使用）
            if (season == SeasonType.冬期 && isAllTimeAircon)
            {
                // For a winter room with all-time air conditioning, the requested timeIndex is
                // ignored and the row with TimeIndex 1 is returned. For example, timeIndex 15
                // still yields the winter row at index 1.
                return this.OutdoorConditionsByTime.Find
                (
                    delegate (Entity.OutdoorConditionByTime x)
                    {
                        return x.Season == season && x.TimeIndex == 1;
                    }
                );
            }

            // Otherwise List.Find returns the first row that matches both season and time index,
            // or null when there is none; GetRoomDt and GetRoomDx turn that null into 0.
            return this.OutdoorConditionsByTime.Find
            (
                delegate (Entity.OutdoorConditionByTime x)
                {
                    return x.Season == season && x.TimeIndex == timeIndex;
                }
            );
        }

        /// <summary>
        /// ガラス面日射熱取得クラスを返す
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="direction">方位</param>
        /// <returns>ガラス面日射熱取得</returns>
        public Entity.GlassSurfaceSolarHeat ReadGlassSurfaceSolarHeat(SeasonType season, DirectionTypes direction)
        {
            // Returns the first row for the season and direction, or null. GetGlassIG calls Value
            // on this result without a check.
            return this.GlassSurfaceSolarHeats.Find
            (
                delegate (Entity.GlassSurfaceSolarHeat x)
                {
                    return x.Season == season && x.Direction == direction;
                }
            );
        }

        /// <summary>
        /// 太陽位置クラスを返す
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="angleType">太陽位置の種類</param>
        /// <returns>太陽位置</returns>
        public Entity.SunAngle ReadSunAngle(SeasonType season, SunAngleType angleType)
        {
            // Returns the first matching row, or null when the table has no entry for this season
            // and angle type.
            return this.SunAngles.Find
            (
                delegate (Entity.SunAngle x)
                {
                    return x.Season == season && x.AngleType == angleType;
                }
            );
        }

        /// <summary>
        /// 相当太陽位置クラスを返す
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="direction">方位</param>
        /// <param name="angleType">高度・方位角の種類</param>
        /// <returns>相当太陽位置</returns>
        public Entity.ApparentSunAngle ReadApparentSunAngle(SeasonType season, DirectionTypes direction, ApparentSunAngleType angleType)
        {
            // All three keys must match; if the table holds duplicates, the first match wins.
            // GetSunLooksAngleValue uses this result directly.
            return this.ApparentSunAngles.Find
            (
                delegate (Entity.ApparentSunAngle x)
                {
                    return x.Season == season && x.Direction == direction && x.AngleType == angleType;
                }
            );
        }

        /// <summary>
        /// 貫流熱取得クラスを返す。
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="wallType">壁体の種類</param>
        /// <param name="direction">方位</param>
        /// <returns>貫流熱取得</returns>
        public Entity.Etd ReadEtd(SeasonType season, ETDWallType wallType, DirectionTypes direction)
        {
            // Lookup used by GetETDValue, which maps a null result here to 0.
            return this.Etds.Find(
                delegate (Entity.Etd x)
                {
                    return x.Season == season && x.WallType == wallType && x.Direction == direction;
                }
            );
        }

        /// <summary>
        /// 建物全体のETDの室温タイプ（内部条件）を返す
        /// </summary>
        /// <returns></returns>
        public ETDRoomTempType ReadETDRoomTempType()
        {
            // Takes the room temperature type from the first ETD row alone and treats it as the
            // building-wide value. If Etds is empty, the indexer throws
            // ArgumentOutOfRangeException.
            return this.Etds[0].RoomTemp;
        }

        /// <summary>
        /// 非冷房隣室平均気温の差クラスを返す
        /// </summary>
        /// <param name="nonAirconNextRoomTempID">非冷房隣室平均気温の差ID</param>
        /// <returns>非冷房隣室平均気温の差クラス</returns>
        public Entity.NonAirconNextRoomTemperature ReadNonAirconNextRoomTemp(int nonAirconNextRoomTempID)
        {
            // Returns the first entry whose ID matches, or null.
            return this.NonAirconNextRoomTemps.Find(
                delegate (Entity.NonAirconNextRoomTemperature x)
                {
                    return x.ID == nonAirconNextRoomTempID;
                }
            );
        }

        /// <summary>
        /// 躯体ガラスクラスを返す。
        /// </summary>
        /// <param name="windowRoofID">躯体ガラスID</param>
        /// <returns>躯体ガラス</returns>
        public Entity.WindowRoof ReadWindowRoof(int windowRoofID)
        {
            // Searches WindowRoofs by ID and returns null when no entry matches; GetSG does the
            // same search inline.
            return this.WindowRoofs.Find
            (
                delegate (Entity.WindowRoof x)
                {
                    return x.ID == windowRoofID;
                }
            );
        }

        /// <summary>
        /// 壁体クラスを返す。
        /// </summary>
        /// <param name="structureID">壁体ID</param>
        /// <returns>壁体</returns>
        public Entity.StructureInfo ReadStructure(int structureID)
        {
            // Returns the first wall pattern with this ID, or null.
            return this.Structures.Find
            (
                delegate (Entity.StructureInfo x)
                {
                    return x.ID == structureID;
                }
            );
        }

        /// <summary>
        /// 室クラスを返す。
        /// </summary>
        /// <param name="roomID">室ID</param>
        /// <returns>室</returns>
        public Entity.Room ReadRoom(int roomID)
        {
            // Returns the first room with this ID, or null. GetDraftSashWindVolume uses this
            // result without a null check.
            return this.Rooms.Find
            (
                delegate (Entity.Room x)
                {
                    return x.ID == roomID;
                }
            );
        }

        /// <summary>
        /// 室負荷の読み込み
        /// </summary>
        /// <param name="roomID">室ID</param>
        /// <returns>室負荷</returns>
        public Entity.RoomLoad ReadRoomLoad(int roomID)
        {
            // Matches on the load's RoomID field. LoadFileForApp leaves RoomLoads empty, so right
            // after loading this returns null for every room.
            return this.RoomLoads.Find
            (
                delegate (Entity.RoomLoad x)
                {
                    return x.RoomID == roomID;
                }
            );
        }

        /// <summary>
        /// 室躯体・ガラスクラスを読み込む
        /// </summary>
        /// <param name="roomID">室ID</param>
        /// <param name="viewOrder">表示順</param>
        /// <returns>室躯体・ガラス</returns>
        public Entity.RoomStructure ReadRoomStructure(int roomID, int viewOrder)
        {
            // Picks one part of a room by its room ID plus ViewOrder. BeforeSave does not renumber
            // RoomStructures, so the stored ViewOrder values are used as they are.
            return this.RoomStructures.Find
                (
                   delegate (RoomStructure x)
                   {
                       return x.RoomID == roomID && x.ViewOrder == viewOrder;
                   }
                );
        }

        /// <summary>
        /// 室躯体・ガラスクラスを読み込む
        /// </summary>
        /// <param name="roomStructureID">室躯体・ガラスID</param>
        /// <returns>室躯体・ガラス</returns>
        public RoomStructure ReadRoomStructure(int roomStructureID)
        {
            // Searches the document-level list by the row's own ID rather than by room.
            return this.RoomStructures.Find
                (
                    delegate (RoomStructure x)
                    {
                        return x.ID == roomStructureID;
                    }
                );
        }

        /// <summary>
        /// ゾーンを読み込む
        /// </summary>
        /// <param name="zoneID">ゾーンID</param>
        /// <returns>ゾーン</returns>
        public Entity.Zone ReadZone(int zoneID)
        {
            // InitializeZones creates zones with IDs 1 and 2; any other ID returns null unless
            // zones were added elsewhere.
            return this.Zones.Find
            (
                delegate (Entity.Zone x)
                {
                    return x.ID == zoneID;
                }
            );
        }

        /// <summary>
        /// ゾーン負荷を読み込む
        /// </summary>
        /// <param name="zoneID">ゾーンID</param>
        /// <returns>ゾーン負荷</returns>
        public Entity.ZoneLoad ReadZoneLoad(int zoneID)
        {
            // Compares the load's ID with zoneID, whereas ReadRoomLoad compares a separate RoomID
            // field.
            return this.ZoneLoads.Find
            (
                delegate (Entity.ZoneLoad x)
                {
                    return x.ID == zoneID;
                }
            );
        }

        /// <summary>
        /// 方位・時刻のETD値を返す
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="wallType">壁体ガラスの種類</param>
        /// <param name="direction">方位</param>
        /// <param name="timeIndex">時刻番号</param>
        /// <returns>ETD値</returns>
        public decimal GetETDValue(SeasonType season, ETDWallType wallType, DirectionTypes direction, int timeIndex)
        {
            // A missing ETD row and a null value for the time both give 0, so callers see no
            // difference between an absent table entry and a stored zero.
            Etd etd = ReadEtd(season, wallType, direction);
            if (etd == null) return 0;
            return etd.Value(timeIndex) ?? 0;
        }

        /// <summary>
        /// 方位・時刻の相当太陽位置を返す
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="direction">方位</param>
        /// <param name="apparentSunAngle">相当太陽位置</param>
        /// <param name="timeIndex">時刻番号</param>
        /// <returns>相当太陽位置</returns>
        public decimal? GetSunLooksAngleValue(SeasonType season, DirectionTypes direction, ApparentSunAngleType apparentSunAngle, int timeIndex)
        {
            // The looked-up row is used directly, so a row for this season, direction and angle
            // type must exist. A null value for the time index is passed through as null, not
            // turned into 0 as in GetETDValue.
            return ReadApparentSunAngle(season, direction, apparentSunAngle).Value(timeIndex);
        }

        /// <summary>
        /// ガラスの方位・時刻に応じたIGを返す
        /// </summary>
        /// <param name="season">季節</param>
        /// <param name="direction">方位</param>
        /// <param name="timeIndex">時刻番号</param>
        /// <returns>ガラスIG</returns>
        public decimal? GetGlassIG(SeasonType season, DirectionTypes direction, int timeIndex)
        {
            // Same shape as GetSunLooksAngleValue: a row for the season and direction must exist,
            // and a null value for the time comes back as null.
            return ReadGlassSurfaceSolarHeat(season, direction).Value(timeIndex);
        }

        /// <summary>
        /// 窓・屋根二重ガラスの方位・時刻に応じた遮蔽係数を返す
        /// </summary>
        /// <param name="windowRoofID">IDの窓・屋根二重ガラス</param>
        /// <param name="direction">日射方向</param>
        /// <param name="timeIndex">時刻</param>
        /// <returns>窓・屋根二重ガラスのSG</returns>
        public decimal? GetSG(int windowRoofID, DirectionTypes direction, int timeIndex)
        {
            // First finds the window-roof by ID, then the entry in its RoofSG list that matches
            // the direction and time index. The window-roof must exist; a missing SG entry gives
            // null below.
            WindowRoofSG wsg = this.WindowRoofs.Find(x => x.ID == windowRoofID).RoofSG.Find(y => y.Direction == direction && y.TimeIndex == timeIndex);
            if (wsg == null) return null;
            return wsg.SG;
        }

        /// <summary>
        /// 指定した室に指定方向の外壁が存在するか.
        /// </summary>
        /// <param name="roomID">室ID.</param>
        /// <param name="direction">方位ID.</param>
        /// <param name="hullOnly">躯体のみ判別か</param>
        /// <returns>存在したらtrue.</returns>
        public bool IsRoomWallDirection(int roomID, DirectionTypes? direction, bool hullOnly = true)
        {
            // Checks the Room object's own RoomStructures collection, not the document-level list
            // that GetDraftSashSpaceTotal filters.
            Room room = this.ReadRoom(roomID);
            if (room == null)
            {
                return false;
            }

            //躯体（壁/ガラス）のみ判別する
            if (hullOnly)
            {
                // Only enabled exterior walls and window glass count. A room whose only part in
                // that direction has another component type returns false.
                if (room.RoomStructures.Exists(delegate (RoomStructure x) { return x.Direction == direction && x.IsEnabled && (x.StructureType == ComponentTypes.外壁 || x.StructureType == ComponentTypes.窓ガラス); }))
                {
                    return true;
                }
            }
            else
            {
                // Any enabled part in the direction counts, whatever its component type.
                if (room.RoomStructures.Exists(delegate (RoomStructure x) { return x.Direction == direction && x.IsEnabled; }))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 通風のための窓開口部の面積の総計   
        /// </summary>
        /// <param name="roomID">室ID</param>
        /// <param name="season">季節</param>
        /// <param name="direction">方位</param>
        /// <returns></returns>
        public decimal GetDraftSashSpaceTotal(int roomID, SeasonType season, DirectionTypes? direction = null)
        {
            // Sums Total over the room's window-glass rows that CalcCategory selects for the
            // season. IsEnabled is not checked here, unlike in GetDraftSashWindVolume.
            Decimal totalArea = 0;

            foreach (RoomStructure row in this.RoomStructures)
            {
                if (row.RoomID == roomID &&
                    row.StructureType == ComponentTypes.窓ガラス &&
                    row.CalcCategory(season))
                {
                    // A null direction skips this filter and totals every direction. For example,
                    // windows of 3.0 and 2.0 facing two different directions give 5.0 for null,
                    // and 3.0 or 2.0 when one of those directions is named.
                    if (direction != null && row.Direction != direction)
                    {
                            continue;
                    }
                    // A null Total adds nothing and does not raise an error.
                    totalArea += row.Total ?? 0;
                }
            }
            return totalArea;
        }

        /// <summary>
        /// 通風のための窓開口部の透過風量の総計
        /// </summary>
        /// <param name="roomID">室ID</param>
        /// <param name="season">季節</param>
        /// <param name="direction">方位</param>
        /// <param name="realCalc">方位別に仕上面積あたりの風量を使用するか</param>
        /// <returns>窓開口部の総計</returns>
        public decimal GetDraftSashWindVolume(int roomID, SeasonType season, DirectionTypes? direction = null, bool realCalc = false)
        {
            Decimal totalVolume = 0;
            // The room must exist, because the result of ReadRoom is used without a check. A room
            // set to 計算しない returns 0 without examining any parts.
            if (this.ReadRoom(roomID).DraftLoadSashCalcCategory != SashDraftCalcType.計算しない)
            {
                foreach (RoomStructure row in this.RoomStructures)
                {
                    // Disabled rows are skipped here, unlike in GetDraftSashSpaceTotal.
                    if (row.RoomID == roomID && row.IsEnabled &&
                        row.StructureType == ComponentTypes.窓ガラス &&
                        row.CalcCategory(season))
                    {
                        if (direction != null && row.Direction != direction)
                        {
                            continue;
                        }

                        // The default mode adds each row's stored AirVolume for the season and
                        // ignores rows where that value is null.
                        if (!realCalc)
                        {
                            if (row.AirVolume(season) != null)
                            {
                                totalVolume += (decimal)row.AirVolume(season);
                            }
                        }
                        else
                        {
                            // The real-calc mode prefers area times AirVolumePerArea: Total 2.5
                            // with 4 per area adds 10. A row falls back to AirVolume only when the
                            // per-area value is 0 or null (e.g. 7 adds 7). A nonzero per-area
                            // value with a null Total adds nothing.
                            decimal airVolumePerArea = row.AirVolumePerArea(season) ?? 0;
                            if (airVolumePerArea != 0)
                            {
                                if (row.Total != null)
                                {
                                    totalVolume += (decimal)row.Total * airVolumePerArea;
                                }
                            }
                            else if (row.AirVolume(season) != null)
                            {
                                totalVolume += (decimal)row.AirVolume(season);
                            }
                        }
                    }
                }
            }
            return totalVolume;
        }

        /// <summary>
        /// 指定時刻の外気温度差を取得する
        /// </summary>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal GetRoomDt(Room room, SeasonType season, int timeIndex)
        {
            // Outdoor dry-bulb at this time. The room's AllTimeAirconIsCalc flag makes
            // ReadOutdoorConditionByTime return the winter row with TimeIndex 1, and a missing row
            // or a null DB becomes 0.
            decimal? OutAirDb = this.ReadOutdoorConditionByTime(season, timeIndex, room.AllTimeAirconIsCalc)?.DB ?? 0;
            // The indoor side uses the room's corrected dry-bulb for the season, with null treated
            // as 0.
            decimal? IndoorDb = room.IndoorConditionCorrectedDB(season) ?? 0;
            // Summer gives outdoor minus indoor, and every other season gives indoor minus
            // outdoor, so the value is positive when heat flows in during summer and out in
            // winter. Summer 34 and 26 give 8; winter 0 outdoor and 22 indoor give 22.
            switch (season)
            {
                case SeasonType.夏期:
                    return OutAirDb.Value - IndoorDb.Value;
                default:
                    return IndoorDb.Value - OutAirDb.Value;
            }
        }

        /// <summary>
        /// 指定時刻の外気湿度差を取得する
        /// </summary>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="timeIndex"></param>
        /// <returns></returns>
        public decimal GetRoomDx(Room room, SeasonType season, int timeIndex)
        {
            // Same pattern as GetRoomDt, using humidity X. Summer 0.018 outdoor and 0.010 indoor
            // give 0.008; other seasons subtract the other way round.
            decimal? OutAirX = this.ReadOutdoorConditionByTime(season, timeIndex, room.AllTimeAirconIsCalc)?.X ?? 0;
            decimal? RoomX = room.IndoorConditionCorrectedX(season) ?? 0;
            switch (season)
            {
                case SeasonType.夏期:
                    return OutAirX.Value - RoomX.Value;
                default:
                    return RoomX.Value - OutAirX.Value;
            }
        }


        /// <summary>
        /// 指定した室に指定方向の外壁が存在するか. (ループ高速化用)
        /// </summary>
        /// <param name="structures">室躯体一覧.</param>
        /// <param name="direction">方位ID.</param>
        /// <param name="hullOnly">躯体のみ判別か</param>
        /// <returns>存在したらtrue.</returns>
        public bool IsRoomWallDirection(List<RoomStructure> structures, DirectionTypes? direction, bool hullOnly = true)
        {
            //躯体（壁/ガラス）のみ判別する
            if (hullOnly)
            {
                // Works on a list the caller has already narrowed. There is no IsEnabled test,
                // unlike the roomID overload, so disabled parts count unless the caller leaves
                // them out of the list.
                if (structures.Exists(delegate (RoomStructure x) { return x.Direction == direction && (x.StructureType == ComponentTypes.外壁 || x.StructureType == ComponentTypes.窓ガラス); }))
                {
                    return true;
                }
            }
            else
            {
                // Any part in the direction counts, with no component-type or enabled test.
                if (structures.Exists(delegate (RoomStructure x) { return x.Direction == direction; }))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 通風のための窓開口部の面積の総計 (ループ高速化用)
        /// </summary>
        /// <param name="structures">室躯体一覧.</param>
        /// <param name="season">季節</param>
        /// <param name="direction">方位</param>
        /// <returns></returns>
        public decimal GetDraftSashSpaceTotal(List<RoomStructure> structures, SeasonType season, DirectionTypes? direction = null)
        {
            // Gives the same totals as the roomID overload but without the RoomID filter, so a
            // list that mixes rows from several rooms adds them all.
            Decimal totalArea = 0;

            foreach (RoomStructure row in structures)
            {
                if (row.StructureType == ComponentTypes.窓ガラス &&
                    row.CalcCategory(season))
                {
                    if (direction != null && row.Direction != direction)
                    {
                        continue;
                    }
                    totalArea += row.Total ?? 0;
                }
            }
            return totalArea;
        }

        /// <summary>
        /// 通風のための窓開口部の透過風量の総計 (ループ高速化用)
        /// </summary>
        /// <param name="structures">室躯体一覧.</param>
        /// <param name="season">季節</param>
        /// <param name="direction">方位</param>
        /// <param name="realCalc">方位別に仕上面積あたりの風量を使用するか</param>
        /// <returns>窓開口部の総計</returns>
        public decimal GetDraftSashWindVolume(List<RoomStructure> structures, SeasonType season, DirectionTypes? direction = null, bool realCalc = false)
        {
            Decimal totalVolume = 0;
            // A null or empty list returns 0 before the room lookup, which needs at least one row.
            if (structures == null || structures.Count <= 0) return totalVolume;
            // The calculation setting is read from the room of the first row, so every row is
            // treated as belonging to that room, and that room must exist.
            if (this.ReadRoom(structures[0].RoomID).DraftLoadSashCalcCategory == SashDraftCalcType.計算しない) return totalVolume;

            foreach (RoomStructure row in structures)
            {
                // There is no IsEnabled check in this overload; the per-row rules below match the
                // roomID overload.
                if (row.StructureType == ComponentTypes.窓ガラス &&
                    row.CalcCategory(season))
                {
                    if (direction != null && row.Direction != direction)
                    {
                        continue;
                    }

                    if (!realCalc)
                    {
                        if (row.AirVolume(season) != null)
                        {
                            totalVolume += (decimal)row.AirVolume(season);
                        }
                    }
                    else
                    {
                        // Same choice as the roomID overload: area times the per-area volume when
                        // that value is nonzero, otherwise the stored AirVolume.
                        decimal airVolumePerArea = row.AirVolumePerArea(season) ?? 0;
                        if (airVolumePerArea != 0)
                        {
                            if (row.Total != null)
                            {
                                totalVolume += (decimal)row.Total * airVolumePerArea;
                            }
                        }
                        else if (row.AirVolume(season) != null)
                        {
                            totalVolume += (decimal)row.AirVolume(season);
                        }
                    }
                }
            }
            return totalVolume;
        }

        /// <summary>
        /// ゾーン初期化
        /// </summary>
        public void InitializeZones()
        {
            // Replaces any existing zones instead of appending, so calling this on a document that
            // has zones discards them along with their IDs.
            this.Zones = new List<Entity.Zone>();

            // Zone 1 is the root (ParentID 0) that totals the whole building.
            var zone1 = new Entity.Zone();
            zone1.ID = 1;
            zone1.ViewOrder = 1;
            zone1.ParentID = 0;
            zone1.Name = "建物集計";
            zone1.RoomLoadTotalCategory = RoomLoadTotalType.All;
            // Each zone gets its own string listing every direction except なし and 日平均.
            zone1.OtherTotalDirections = InitializeOtherDirections();
            this.Zones.Add(zone1);

            var zone2 = new Entity.Zone();
            zone2.ID = 2;
            zone2.ViewOrder = 2;
            // Zone 2 is a child of zone 1 and copies its RoomLoadTotalCategory, so both zones
            // start as All.
            zone2.ParentID = 1;
            zone2.Name = "系統 1";
            zone2.RoomLoadTotalCategory = this.Zones[0].RoomLoadTotalCategory;
            zone2.OtherTotalDirections = InitializeOtherDirections();
            this.Zones.Add(zone2);
        }

        /// <summary>
        /// その他の方位を初期化する
        /// </summary>
        /// <returns>DirectionTypesを数字にしたString</returns>
        public static string InitializeOtherDirections()
        {
            // Enum.GetValues returns members sorted by their underlying value, so the string comes
            // out in numeric order. For example, members with values 1, 2 and 3 besides the two
            // excluded ones give "1,2,3".
            var otherDirections = new List<String>();
            foreach (DirectionTypes d in Enum.GetValues(typeof(DirectionTypes)))
            {
                if (d != DirectionTypes.なし && d != DirectionTypes.日平均)
                {
                    // Stored as the integer value, not the member name, so saved strings stay
                    // valid if a member is renamed but not if it is renumbered.
                    otherDirections.Add(((int)d).ToString());
                }
            }
            return String.Join(",", otherDirections);
        }

        /// <summary>
        /// 図面情報が入っていないときに、初期化する。
        /// 例えば図書が新規作成された場合などが該当する。
        /// </summary>
        public void InitializeDocument()
        {
            //情報の初期化
            if (this.Information == null)
            {
                // Each member is created only when it is null, so a loaded document keeps all
                // existing data. None of these checks depends on another, so their order does not
                // matter.
                this.Information = new Information();
            }
            if (this.BuildingInfo == null)
            {
                this.BuildingInfo = new Entity.Property();
            }

            //ドキュメントプロパティの初期化
            if (this.DocumentProperty == null)
            {
                this.DocumentProperty = new Entity.DocumentProperty();
            }
            //設計地域の初期化
            if (this.DesignDistrict == null)
            {
                this.DesignDistrict = new Entity.DesignDistrict();
            }
            //外気条件の初期化
            if (this.OutdoorCondition == null)
            {
                this.OutdoorCondition = new Entity.OutdoorCondition();
            }
            if (this.OutdoorConditionsByTime == null)
            {
                this.OutdoorConditionsByTime = new List<Entity.OutdoorConditionByTime>();
            }

            //ガラス面日射熱取得の初期化
            if (this.GlassSurfaceSolarHeatDistrict == null)
            {
                this.GlassSurfaceSolarHeatDistrict = new Entity.GlassSurfaceSolarHeatDistrict();
            }
            if (this.GlassSurfaceSolarHeats == null)
            {
                this.GlassSurfaceSolarHeats = new List<Entity.GlassSurfaceSolarHeat>();
            }
            //太陽位置の初期化
            if (this.SunAngleDistrict == null)
            {
                this.SunAngleDistrict = new Entity.SunAngleDistrict();
            }
            if (this.SunAngles == null)
            {
                this.SunAngles = new List<Entity.SunAngle>();
            }
            //相当太陽位置の初期化
            if (this.ApparentSunAngleDistrict == null)
            {
                this.ApparentSunAngleDistrict = new Entity.ApparentSunAngleDistrict();
            }
            if (this.ApparentSunAngles == null)
            {
                this.ApparentSunAngles = new List<Entity.ApparentSunAngle>();
            }
            //貫流熱取得の初期化
            if (this.EtdDistrict == null)
            {
                this.EtdDistrict = new Entity.EtdDistrict();
            }
            if (this.Etds == null)
            {
                this.Etds = new List<Entity.Etd>();
            }
            //地中温度の初期化
            if (this.UndergroundTemp == null)
            {
                this.UndergroundTemp = new Entity.UndergroundTemperature();
            }

            //内部条件の初期化
            if (this.IndoorConditions == null)
            {
                this.IndoorConditions = new List<Entity.IndoorCondition>();
            }

            //照明器具の初期化
            if (this.LightingPowerConsumptions == null)
            {
                this.LightingPowerConsumptions = new List<Entity.LightingPowerConsumption>();
            }

            //人体発熱の初期化
            if (this.HumanCalorificValues == null)
            {
                this.HumanCalorificValues = new List<Entity.HumanCalorificValue>();
            }

            //事務用機器の初期化
            if (this.OfficeMachinePowerConsumptions == null)
            {
                this.OfficeMachinePowerConsumptions = new List<Entity.OfficeMachinePowerConsumption>();
            }

            //非空調隣室温度の初期化
            if (this.NonAirconNextRoomTemps == null)
            {
                this.NonAirconNextRoomTemps = new List<Entity.NonAirconNextRoomTemperature>();
            }

            //室内条件グループの初期化
            if (this.IndoorConditionGroup == null)
            {
                this.IndoorConditionGroup = new List<Entity.IndoorConditionGroup>();
            }

            //ガラスの初期化
            if (this.GlassContainer == null)
            {
                // The containers must be non-null before the Glasses, Materials, WindowRoofs,
                // Structures, StructureMaterials and Rooms properties are used, since those
                // properties read Items straight from them.
                this.GlassContainer = new EntityContainer<List<Glass>, Glass>();
            }
            //壁材料の初期化
            if (this.WallMaterialContainer == null)
            {
                this.WallMaterialContainer = new EntityContainer<List<Material>, Material>();
            }
            //二重窓屋根の初期化
            if (this.GlassRoofContainer == null)
            {
                this.GlassRoofContainer = new EntityContainer<List<WindowRoof>, WindowRoof>();
            }
            //壁体パターンの初期化
            if (this.WallContainer == null)
            {
                this.WallContainer = new EntityContainer<List<StructureInfo>, StructureInfo>();
            }
            //壁構成の初期化
            if (this.WallStructureContainer == null)
            {
                this.WallStructureContainer = new EntityContainer<List<StructureMaterial>, StructureMaterial>();
            }
            //室の初期化
            if (this.RoomContainer == null)
            {
                this.RoomContainer = new EntityContainer<List<Room>, Room>();
            }
            //室躯体ガラスの初期化
            if (this.RoomStructures == null)
            {
                this.RoomStructures = new List<RoomStructure>();
            }
            //ゾーン情報の初期化
            if (this.Zones == null)
            {
                this.Zones = new List<Entity.Zone>();
            }
            //各室の計算結果の初期化
            if (this.RoomLoads == null)
            {
                // RoomLoads and ZoneLoads are marked IgnoreDataMember, so they never come from the
                // serialized body; these checks only ensure a list exists.
                this.RoomLoads = new List<Entity.RoomLoad>();
            }
            //各ゾーンの計算結果に初期化
            if (this.ZoneLoads == null)
            {
                this.ZoneLoads = new List<Entity.ZoneLoad>();
            }

            // Uidの作成
            var _ = this.Uid;
        }

        /// <summary>
        /// ファイルをアプリケーション用に読み込み
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static AlmDocument LoadFileForApp(string filePath)
        {
            string extractedFolderPath;
            // LoadFile deserializes the main body and reports through extractedFolderPath the
            // folder the archive was unpacked into. The split files must be read from that folder
            // before it is deleted, so this order must stay.
            AlmDocument snhcDoc = EntityBase.LoadFile<AlmDocument>(filePath, null, out extractedFolderPath);

            LoadFileSplitData(snhcDoc, extractedFolderPath);

            //読み込み成功後はフォルダを削除する
            try
            {
                // Deletion errors are swallowed so that a locked or missing folder does not turn a
                // successful load into a failure; in that case the folder may remain on disk.
                Directory.Delete(extractedFolderPath, true);
            }
            catch { }

            return snhcDoc;
        }

        /// <summary>
        /// Called by LoadFileForApp after extraction to rebuild RoomStructures from the batch files
        /// and to reset the result lists.
        /// </summary>
        private static void LoadFileSplitData(AlmDocument doc, string extractedFolderPath)
        {
            // 室躯体・ガラスの分割ファイルを読み込む
            var combinedStructures = new List<Entity.RoomStructure>();
            // Entries that SaveFileSplitData writes under the archive name
            // RoomStructures/RoomStructureNNN.json end up in this subfolder.
            var structuresDir = Path.Combine(extractedFolderPath, "RoomStructures");

            if (Directory.Exists(structuresDir))
            {
                // Files are merged in name order. The three-digit zero-padded names that
                // SaveFileSplitData writes (001 to 999) sort in the order they were written, which
                // keeps the original row order.
                var structureFiles = Directory.GetFiles(structuresDir).ToList();
                // Ensure correct order if files are numbered e.g. 001, 002
                structureFiles.Sort(); 
                
                foreach (var file in structureFiles)
                {
                    // Each file holds one batch of at most 2000 rows, and AddRange appends it
                    // after the earlier batches.
                    var roomStructures = EntityBase.DeserializeJsonFile<List<Entity.RoomStructure>>(file);
                    combinedStructures.AddRange(roomStructures);
                }
            }

            // When split files supply rows, those rows replace whatever the main body held. When
            // there are none, any RoomStructures the main body deserialized are kept, and only a
            // null list is replaced with an empty one.
            if (combinedStructures.Any())
            {
                doc.RoomStructures = combinedStructures;
            }
            else if (doc.RoomStructures == null)
            {
                doc.RoomStructures = new List<Entity.RoomStructure>();
            }

            // 計算結果は読み込まずに空にする
            doc.RoomLoads = new List<Entity.RoomLoad>();
            // Like RoomLoads on the line above, saved ZoneLoad batches are never read back. Both
            // result lists start empty after every load, so ReadRoomLoad and ReadZoneLoad return
            // null until results are added again.
            doc.ZoneLoads = new List<Entity.ZoneLoad>();
        }

        /// <summary>
        /// ファイルをアプリケーション用に保存
        /// </summary>
        /// <param name="filePath"></param>
        public void SaveFileForApp(string filePath)
        {
            // BeforeSave takes deep copies of the lists it is about to prune, then removes
            // read-only rows and renumbers view orders on this live document. It takes the copies
            // before pruning, so the read-only rows survive in the backup.
            AlmDocument backupDoc = BeforeSave(this);

            try
            {
                // GetTempFileName creates an empty file with a unique name. Deleting that file and
                // creating a directory at the same path gives a fresh temporary folder for the
                // JSON batches.
                string extractedFolderPathChk = Path.GetTempFileName();
                File.Delete(extractedFolderPathChk);
                DirectoryInfo exJsonDir = Directory.CreateDirectory(extractedFolderPathChk);

                // Writes batches from RoomStructures, RoomLoads and ZoneLoads while the lists are
                // still full, so the Clear below must stay after this call.
                var fileInfos = SaveFileSplitData(this, exJsonDir);

                // 室躯体・ガラスは分割ファイルとして保存するため、本体からは除く
                RoomStructures.Clear();
                // RoomStructures was just emptied, so it adds nothing to the main body. RoomLoads
                // and ZoneLoads are IgnoreDataMember, so they reach the archive only through
                // fileInfos. The cleared rows come back from the copies in AfterSave.
                base.SaveFile(filePath, fileInfos);

                //後始末
                exJsonDir.Delete(true);
            }
            finally
            {
                // This restore step runs even when the save fails partway, so the document gets
                // back its read-only items, view orders and RoomStructures.
                AfterSave(backupDoc, this);
            }
        }

        /// <summary>
        /// Cuts each of the three lists into batches, writes each batch as UTF-8 JSON into the
        /// temporary folder, and returns an archive entry for each file under a subfolder per list.
        /// An empty list produces no file and no entry.
        /// </summary>
        private static List<EntityCompressFileInfo> SaveFileSplitData(AlmDocument doc, DirectoryInfo exJsonDir)
        {
            var list = new List<EntityCompressFileInfo>();

            // 1. Room Structures
            {
                int processed = 0;
                int fileIdx = 1;
                // Batches hold 2000 rows: 4500 structures give RoomStructure001.json with rows
                // 0-1999, 002 with rows 2000-3999, and 003 with the last 500. processed advances
                // in the inner loop, so the outer loop ends exactly when every row has been
                // written.
                while (processed < doc.RoomStructures.Count)
                {
                    var batch = new List<Entity.RoomStructure>();
                    for (int i = 0; i < 2000 && processed < doc.RoomStructures.Count; i++, processed++)
                    {
                        batch.Add(doc.RoomStructures[processed]);
                    }

                    // RoomStructure is passed to SerializeJson as a known type for the batch list.
                    string json = EntityBase.SerializeJson(batch, new List<Type> { typeof(Entity.RoomStructure) });
                    // {fileIdx:000} pads the number to three digits; LoadFileSplitData's name sort
                    // relies on this format.
                    string fileName = $"RoomStructure{fileIdx:000}.json";
                    string filePath = Path.Combine(exJsonDir.FullName, fileName);
                    File.WriteAllText(filePath, json, System.Text.Encoding.UTF8);

                    // EntryName is the path inside the archive and FilePath is the temporary file
                    // to copy in. LoadFileSplitData finds the RoomStructures folder by this entry
                    // name.
                    list.Add(new EntityCompressFileInfo
                    {
                        EntryName = Path.Combine("RoomStructures", fileName),
                        FilePath = filePath
                    });
                    fileIdx++;
                }
            }

            // 2. Room Loads
            {
                int processed = 0;
                int fileIdx = 1;
                while (processed < doc.RoomLoads.Count)
                {
                    var batch = new List<Entity.RoomLoad>();
                    // Room loads are written 50 per file: 120 loads give RoomLoad001 and
                    // RoomLoad002 with 50 each and RoomLoad003 with 20.
                    for (int i = 0; i < 50 && processed < doc.RoomLoads.Count; i++, processed++)
                    {
                        batch.Add(doc.RoomLoads[processed]);
                    }

                    string json = EntityBase.SerializeJson(batch, new List<Type> { typeof(Entity.RoomLoad) });
                    string fileName = $"RoomLoad{fileIdx:000}.json";
                    string filePath = Path.Combine(exJsonDir.FullName, fileName);
                    File.WriteAllText(filePath, json, System.Text.Encoding.UTF8);

                    list.Add(new EntityCompressFileInfo
                    {
                        EntryName = Path.Combine("RoomLoads", fileName),
                        FilePath = filePath
                    });
                    fileIdx++;
                }
            }

            // 3. Zone Loads
            {
                int processed = 0;
                int fileIdx = 1;
                while (processed < doc.ZoneLoads.Count)
                {
                    var batch = new List<Entity.ZoneLoad>();
                    // Zone loads are written 100 per file; for example, 2 zone loads give a single
                    // ZoneLoad001.json.
                    for (int i = 0; i < 100 && processed < doc.ZoneLoads.Count; i++, processed++)
                    {
                        batch.Add(doc.ZoneLoads[processed]);
                    }

                    string json = EntityBase.SerializeJson(batch, new List<Type> { typeof(Entity.ZoneLoad) });
                    string fileName = $"ZoneLoad{fileIdx:000}.json";
                    string filePath = Path.Combine(exJsonDir.FullName, fileName);
                    File.WriteAllText(filePath, json, System.Text.Encoding.UTF8);

                    list.Add(new EntityCompressFileInfo
                    {
                        EntryName = Path.Combine("ZoneLoads", fileName),
                        FilePath = filePath
                    });
                    fileIdx++;
                }
            }

            return list;
        }

        /// <summary>
        /// Returns a holder with deep copies of the lists that AfterSave restores, then prunes and
        /// renumbers the live document that is passed in.
        /// </summary>
        private static AlmDocument BeforeSave(AlmDocument doc)
        {
            // A new AlmDocument serves only as a holder for the copies. Its default containers are
            // overwritten below, and only the fields copied here are read from it later.
            var result = new AlmDocument();

            // 保存の前処理
            result.IndoorConditions = CopyInstance<List<Entity.IndoorCondition>>(doc.IndoorConditions, false);
            // CopyInstance with false does a DataContract JSON round trip, so each copy is a new
            // object graph that the pruning below cannot reach.
            result.LightingPowerConsumptions = CopyInstance<List<Entity.LightingPowerConsumption>>(doc.LightingPowerConsumptions, false);
            result.HumanCalorificValues = CopyInstance<List<Entity.HumanCalorificValue>>(doc.HumanCalorificValues, false);
            result.OfficeMachinePowerConsumptions = CopyInstance<List<Entity.OfficeMachinePowerConsumption>>(doc.OfficeMachinePowerConsumptions, false);
            result.NonAirconNextRoomTemps = CopyInstance<List<Entity.NonAirconNextRoomTemperature>>(doc.NonAirconNextRoomTemps, false);
            result.IndoorConditionGroup = CopyInstance<List<Entity.IndoorConditionGroup>>(doc.IndoorConditionGroup, false);
            // The containers are copied whole, so restoring them brings back the read-only glasses
            // and materials removed through Glasses and Materials.
            result.GlassContainer = CopyInstance<EntityContainer<List<Entity.Glass>, Entity.Glass>>(doc.GlassContainer, false);
            result.WallMaterialContainer = CopyInstance<EntityContainer<List<Entity.Material>, Entity.Material>>(doc.WallMaterialContainer, false);
            // Each RoomStructure is copied into the holder's list, which starts empty. AfterSave
            // puts these copies in place of the live list that SaveFileForApp clears.
            foreach (Entity.RoomStructure d in doc.RoomStructures)
            {
                result.RoomStructures.Add(CopyInstance<Entity.RoomStructure>(d, false));
            }

            // 読み取り専用項目を削除する。
            doc.IndoorConditions.RemoveAll(x => x.IsReadOnly);
            // Read-only rows are removed from the live lists so they are not written.
            // IndoorConditionGroup, WindowRoofs, Structures, StructureMaterials and Zones are not
            // pruned.
            doc.LightingPowerConsumptions.RemoveAll(x => x.IsReadOnly);
            doc.HumanCalorificValues.RemoveAll(x => x.IsReadOnly);
            doc.OfficeMachinePowerConsumptions.RemoveAll(x => x.IsReadOnly);
            doc.NonAirconNextRoomTemps.RemoveAll(x => x.IsReadOnly);
            doc.Glasses.RemoveAll(x => x.IsReadOnly);
            doc.Materials.RemoveAll(x => x.IsReadOnly);

            // 表示順を整理する。
            int viewOrder = 0;
            // ViewOrder is renumbered from 1 in list order after the removal, so gaps close: rows
            // that had orders 2, 5 and 6 become 1, 2 and 3.
            foreach (var i in doc.IndoorConditions)
            {
                i.ViewOrder = ++viewOrder;
            }
            viewOrder = 0;
            foreach (var i in doc.LightingPowerConsumptions)
            {
                i.ViewOrder = ++viewOrder;
            }
            viewOrder = 0;
            foreach (var i in doc.HumanCalorificValues)
            {
                i.ViewOrder = ++viewOrder;
            }
            viewOrder = 0;
            foreach (var i in doc.OfficeMachinePowerConsumptions)
            {
                i.ViewOrder = ++viewOrder;
            }
            viewOrder = 0;
            foreach (var i in doc.NonAirconNextRoomTemps)
            {
                i.ViewOrder = ++viewOrder;
            }

            viewOrder = 0;
            foreach (var i in doc.IndoorConditionGroup)
            {
                i.ViewOrder = ++viewOrder;
            }
            viewOrder = 0;
            foreach (var i in doc.Glasses)
            {
                i.ViewOrder = ++viewOrder;
            }
            viewOrder = 0;
            foreach (var i in doc.Materials)
            {
                i.ViewOrder = ++viewOrder;
            }
            viewOrder = 0;
            // WindowRoofs, Structures, StructureMaterials and Zones are renumbered as well, but
            // they are not in the backup, so their new ViewOrder stays in the live document after
            // the save.
            foreach (var i in doc.WindowRoofs)
            {
                i.ViewOrder = ++viewOrder;
            }
            viewOrder = 0;
            foreach (var i in doc.Structures)
            {
                i.ViewOrder = ++viewOrder;
            }
            int? wallId = null;
            foreach (var i in doc.StructureMaterials)
            {
                // A null wallId marks the first row, which always starts a sequence. Numbering
                // restarts at 1 whenever WallID differs from the previous row, so only adjacent
                // rows share a sequence: WallIDs 5, 5, 7, 5 get 1, 2, 1, 1.
                if (wallId == null || wallId.Value != i.WallID)
                {
                    viewOrder = 0;
                }
                i.ViewOrder = ++viewOrder;
                wallId = i.WallID;
            }
            viewOrder = 0;
            foreach (var i in doc.Zones)
            {
                i.ViewOrder = ++viewOrder;
            }

            return result;
        }

        /// <summary>
        /// Deep-copies by serializing and deserializing, either with JavaScriptSerializer or with
        /// the DataContract JSON helpers below.
        /// </summary>
        private static T CopyInstance<T>(object value, bool useJavaScriptSerializer = true)
        {
            // A null source gives default(T), which is null for the reference types copied here.
            if (value == null)
            {
                return default(T);
            }

            if (useJavaScriptSerializer)
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // JavaScriptSerializer caps JSON length by default; raising the cap to
                // Int32.MaxValue lets large lists pass through.
                serializer.MaxJsonLength = Int32.MaxValue;
                string json = serializer.Serialize(value);
                return serializer.Deserialize<T>(json);
            }

            // This path serializes with the runtime type and reads the result back as T. For
            // [DataContract] types only [DataMember] members are carried over, so copies lose
            // anything marked IgnoreDataMember.
            return (T)Deserialize(Serialize(value), typeof(T));
        }

        /// <summary>
        /// バイナリデータをオブジェクトに変換（DataContract向けJson用）
        /// </summary>
        /// <param name="byteArry">変換元のバイナリ</param>
        /// <param name="type">変換先の型</param>
        /// <param name="knownTypes">型の配列</param>
        /// <returns></returns>
        static object Deserialize(byte[] byteArry, Type type, IEnumerable<Type> knownTypes = null)
        {
            // Null or empty input returns null instead of a serializer error, matching Serialize's
            // null result for a null target.
            if ((byteArry == null) || (byteArry.Length == 0))
            {
                return null;
            }

            // knownTypes lets the serializer resolve derived types in the graph; with null, only
            // types reachable from the declared type are known.
            var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(type, knownTypes);
            using (var stream = new MemoryStream(byteArry))
            {
                return serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// object型のシリアライズ（DataContract向けJson用）
        /// </summary>
        /// <param name="target">シリアライズしたいデータ</param>
        /// <param name="knownTypes">型の配列</param>
        /// <returns></returns>
        static Byte[] Serialize(Object target, IEnumerable<Type> knownTypes = null)
        {
            if (target == null)
            {
                return null;
            }

            // Uses the object's runtime type rather than a declared type, so a derived instance is
            // written with its own members.
            var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(target.GetType(), knownTypes);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, target);
                // ToArray copies the written bytes out before the stream is disposed.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Puts the copies that BeforeSave made into the live document; SaveFileForApp calls it in
        /// a finally block.
        /// </summary>
        private static void AfterSave(AlmDocument backupDoc, AlmDocument doc)
        {
            //保存後は元に戻す.
            doc.IndoorConditions = backupDoc.IndoorConditions;
            // The live lists and containers are replaced by the copies, not refilled. References
            // taken to the pre-save objects therefore no longer point into the document after a
            // save.
            doc.LightingPowerConsumptions = backupDoc.LightingPowerConsumptions;
            doc.HumanCalorificValues = backupDoc.HumanCalorificValues;
            doc.OfficeMachinePowerConsumptions = backupDoc.OfficeMachinePowerConsumptions;
            doc.NonAirconNextRoomTemps = backupDoc.NonAirconNextRoomTemps;
            doc.IndoorConditionGroup = backupDoc.IndoorConditionGroup;
            doc.GlassContainer = backupDoc.GlassContainer;
            doc.WallMaterialContainer = backupDoc.WallMaterialContainer;
            // RoomStructures, which SaveFileForApp emptied, receives the copied rows. WindowRoofs,
            // Structures, StructureMaterials and Zones keep the ViewOrder values BeforeSave gave
            // them.
            doc.RoomStructures = backupDoc.RoomStructures;
        }
    }
}

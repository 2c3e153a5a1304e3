/*
 * Two plain data holders with public mutable fields and no methods or checks. AlmSettings pairs
 * one SettingInfo with a string-keyed dictionary of AppearanceInfo entries. AlmUserMaster gathers
 * an Information object, a TextDataImportPresetContainer and a set of separate lists of master
 * records. Every field is created by its initializer, so a freshly constructed instance holds
 * empty collections and default-constructed objects rather than nulls. Because these are fields
 * rather than properties, any caller can replace a whole collection or set it to null, and nothing
 * here stops that. The AppearanceInfo dictionary uses the default string comparer, which is
 * ordinal and case-sensitive, so "A" and "a" are different keys. Calling Add with a key that
 * already exists throws ArgumentException, while assigning through the indexer silently overwrites
 * the old entry.
 */
using System.Collections.Generic;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// カラーパターン保管.
    /// </summary>
    public class AlmSettings
    {
        /// <summary>
        /// 共通設定情報リスト.
        /// </summary>
        public SettingInfo SettingInfo = new SettingInfo();
        
        /// <summary>
        /// 共通書式情報リスト.
        /// </summary>
        public Dictionary<string, AppearanceInfo> AppearanceInfo = new Dictionary<string, AppearanceInfo>();
    }
    /// <summary>
    /// Holds the master tables as independent flat lists. Nothing in this class links a district
    /// list to the matching value list, such as EtdDistricts to Etds or SunAngleDistricts to
    /// SunAngles, so keeping them consistent with each other is up to the code that fills them. The
    /// class also does not enforce ordering, uniqueness or non-null elements in any list. For
    /// example, a new AlmUserMaster has Etds.Count == 0 and a non-null Information, and adding a
    /// null element to Materials is accepted without complaint.
    /// </summary>
    public class AlmUserMaster
    {
        /// <summary>
        /// 案件情報.
        /// </summary>
        public Information Information = new Information();

        /// <summary>
        /// 設計地区リスト.
        /// </summary>
        public List<DesignDistrict> DesignDistricts = new List<DesignDistrict>();

        /// <summary>
        /// 室外条件リスト.
        /// </summary>
        public List<OutdoorCondition> OutdoorConditions = new List<OutdoorCondition>();
        
        /// <summary>
        /// 時刻別室外条件リスト.
        /// </summary>
        public List<OutdoorConditionByTime> OutdoorConditionsByTime = new List<OutdoorConditionByTime>();
        
        /// <summary>
        /// ガラス面日射熱取得地区リスト.
        /// </summary>
        public List<GlassSurfaceSolarHeatDistrict> GlassSurfaceSolarHeatDistricts = new List<GlassSurfaceSolarHeatDistrict>();

        /// <summary>
        /// ガラス面日射熱取得リスト.
        /// </summary>
        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeats = new List<GlassSurfaceSolarHeat>();
        
        /// <summary>
        /// 太陽高度地区リスト.
        /// </summary>
        public List<SunAngleDistrict> SunAngleDistricts = new List<SunAngleDistrict>();
        
        /// <summary>
        /// 太陽高度リスト.
        /// </summary>
        public List<SunAngle> SunAngles = new List<SunAngle>();
        
        /// <summary>
        /// 見かけの太陽高度地区リスト.
        /// </summary>
        public List<ApparentSunAngleDistrict> ApparentSunAngleDistricts = new List<ApparentSunAngleDistrict>();
        
        /// <summary>
        /// 見かけの太陽高度リスト.
        /// </summary>
        public List<ApparentSunAngle> ApparentSunAngles = new List<ApparentSunAngle>();
        
        /// <summary>
        /// 相当外気温度差(外壁非定常)地区リスト.
        /// </summary>
        public List<EtdDistrict> EtdDistricts = new List<EtdDistrict>();
        
        /// <summary>
        /// 相当外気温度差(外壁非定常)リスト.
        /// </summary>
        public List<Etd> Etds = new List<Etd>();
        
        /// <summary>
        /// 地中温度.
        /// </summary>
        public List<UndergroundTemperature> UndergroundTemps = new List<UndergroundTemperature>();
        
        /// <summary>
        /// 室内条件リスト.
        /// </summary>
        public List<IndoorCondition> IndoorConditions = new List<IndoorCondition>();
        
        /// <summary>
        /// 照明器具発熱量リスト.
        /// </summary>
        public List<LightingPowerConsumption> LightingPowerConsumptions = new List<LightingPowerConsumption>();
        
        /// <summary>
        /// 人体発熱量リスト.
        /// </summary>
        public List<HumanCalorificValue> HumanCalorificValues = new List<HumanCalorificValue>();
        
        /// <summary>
        /// OA機器発熱量リスト.
        /// </summary>
        public List<OfficeMachinePowerConsumption> OfficeMachinePowerConsumptions = new List<OfficeMachinePowerConsumption>();
        
        /// <summary>
        /// 非空調隣室温度リスト.
        /// </summary>
        public List<NonAirconNextRoomTemperature> NonAirconNextRoomTemps = new List<NonAirconNextRoomTemperature>();
        
        /// <summary>
        /// ガラスリスト.
        /// </summary>
        public List<Glass> Glasses = new List<Glass>();
        
        /// <summary>
        /// 材質リスト.
        /// </summary>
        public List<Material> Materials = new List<Material>();
 
        /// <summary>
        /// 構造体リスト.
        /// </summary>
        public List<StructureInfo> Structures = new List<StructureInfo>();

        /// <summary>
        /// 構造体材質リスト.
        /// </summary>
        public List<StructureMaterial> StructureMaterials = new List<StructureMaterial>();

        /// <summary>
        /// テキストデータインポートのプリセット.
        /// </summary>
        public TextDataImportPresetContainer TextDataImportPresetContainer = new TextDataImportPresetContainer();
    }
}

/*
 * Holds every master table of the cooling load calculation as public lists, each filled from one
 * sheet, plus the information, property and document settings objects, all created empty when the
 * master is built. The only logic is the ceiling temperature correction lookup. It scans
 * CeilingTempCorrectionCoefs and asks the chosen row's Kc for the value that matches the heat
 * type. Nothing here sorts or checks the lists, so lookups depend on the order in which the rows
 * were loaded.
 */
using System.Collections.Generic;
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// 冷房負荷計算マスターデータクラス
    /// </summary>
    public class AlmMaster
    {
        // 情報シートデータ
        public Information Information = new Information();

        // 物件プロパティ
        public Property Properties = new Property();

        // 帳票プロパティ
        public DocumentProperty DocumentProperty = new DocumentProperty();

        // 設計区分シートデータ
        public List<DesignDistrict> DesignDistricts = new List<DesignDistrict>();

        // 外気条件(定常)シートデータ
        public List<OutdoorCondition> OutdoorConditions = new List<OutdoorCondition>();

        // 外気条件(時刻別)シートデータ
        public List<OutdoorConditionByTime> OutdoorConditionsByTime = new List<OutdoorConditionByTime>();

        // ガラス面日射熱取得区分シートデータ
        public List<GlassSurfaceSolarHeatDistrict> GlassSurfaceSolarHeatDistricts = new List<GlassSurfaceSolarHeatDistrict>();

        // ガラス面日射熱取得シートデータ
        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeats = new List<GlassSurfaceSolarHeat>();

        // 太陽位置区分シートデータ
        public List<SunAngleDistrict> SunAngleDistricts = new List<SunAngleDistrict>();

        // 太陽位置シートデータ
        public List<SunAngle> SunAngles = new List<SunAngle>();

        // 地盤面相当外気温区分データ
        public List<ApparentSunAngleDistrict> ApparentSunAngleDistricts = new List<ApparentSunAngleDistrict>();

        // 地盤面相当外気温シートデータ
        public List<ApparentSunAngle> ApparentSunAngles = new List<ApparentSunAngle>();

        // 相当外壁温度差区分シートデータ
        public List<EtdDistrict> EtdDistricts = new List<EtdDistrict>();

        // 相当外壁温度差シートデータ
        public List<Etd> Etds = new List<Etd>();

        // 不透明床部位地中温度シートデータ
        public List<UndergroundTemperature> UndergroundTemps = new List<UndergroundTemperature>();

        // 室内条件シートデータ
        public List<IndoorCondition> IndoorConditions = new List<IndoorCondition>();

        // 照明器具消費電力シートデータ
        public List<LightingPowerConsumption> LightingPowerConsumptions = new List<LightingPowerConsumption>();

        // 人体発熱量シートデータ
        public List<HumanCalorificValue> HumanCalorificValues = new List<HumanCalorificValue>();

        // 事務機器等消費電力シートデータ
        public List<OfficeMachinePowerConsumption> OfficeMachinePowerConsumptions = new List<OfficeMachinePowerConsumption>();

        // 計算対象外居室温度シートデータ
        public List<NonAirconNextRoomTemperature> NonAirconNextRoomTemps = new List<NonAirconNextRoomTemperature>();

        // 負荷計算条件グループシートデータ
        public List<IndoorConditionGroup> IndoorConditionGroups = new List<IndoorConditionGroup>();

        // ガラスシートデータ
        public List<Glass> Glasses = new List<Glass>();

        // Arepo用ガラスデータ
        public List<Glass> GlassesArepo = new List<Glass>();

        // 材料シートデータ
        public List<Material> Materials = new List<Material>();

        // Arepo用材料データ
        public List<Material> MaterialsArepo = new List<Material>();

        // 構造体シートデータ
        public List<StructureInfo> Structures = new List<StructureInfo>();

        // 構造体材料明細シートデータ
        public List<StructureMaterial> StructureMaterials = new List<StructureMaterial>();

        // 天井温度補正係数シートデータ
        public List<CeilingTempCorrectionCoefficient> CeilingTempCorrectionCoefs = new List<CeilingTempCorrectionCoefficient>();

        // 方位係数シートデータ
        public List<DirectionCoefficient> DirectionCoefs = new List<DirectionCoefficient>();

        // アルミサッシ種類シートデータ
        public List<AluminumSash> AluminumSashKinds = new List<AluminumSash>();

        // アルミサッシすきま風量シートデータ
        public List<AluminumSashDraftVolume> AluminumSashDrafts = new List<AluminumSashDraftVolume>();

        /// <summary>
        /// 低温面からの天井温度補正値を取得する
        /// </summary>
        /// <param name="typeID"></param>  低温面の放熱体左右区分
        /// <param name="ceilingHeight"></param> 天井高
        /// <returns></returns>
        public decimal? CeilingTempRevise_GetRate(CeilingTempReviseHeatType typeID, decimal? ceilingHeight)
        {
            // The rate starts at 1, so if no row qualifies, or the list is empty, the caller gets
            // 1 rather than null.
            decimal pRate;
            pRate = 1;
            decimal? retRate = pRate; //1は必ず入ってる
            // The scan runs from the last row to the first and stops at the first row whose height
            // does not exceed the given height. If the rows are in ascending height order, the
            // result is the tallest row at or below that height. For example, with rows 3.0, 4.0
            // and 5.0 and a height of 4.5, row 5.0 is skipped and row 4.0 is used.
            for (int i = this.CeilingTempCorrectionCoefs.Count - 1; i >= 0; i--)
            {
                // A row with no ceiling height counts as 0, so it matches any ceiling height of 0
                // or more.
                decimal targetHeight = this.CeilingTempCorrectionCoefs[i].CeilingHeight.HasValue ? this.CeilingTempCorrectionCoefs[i].CeilingHeight.Value : 0;
                // A missing ceiling height is treated as 0. It then matches only rows whose height
                // is 0 or less, or empty.
                decimal computeHeight = ceilingHeight.HasValue ? ceilingHeight.Value : 0;

                if (targetHeight <= computeHeight)
                {
                    // The row's coefficient may itself be null, and in that case the method
                    // returns null instead of the default of 1.
                    retRate = this.CeilingTempCorrectionCoefs[i].Kc(typeID);
                    break;
                }
            }

            return retRate;
        }
    }
}

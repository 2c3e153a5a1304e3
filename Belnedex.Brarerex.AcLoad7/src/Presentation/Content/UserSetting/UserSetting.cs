/*
 * Wraps a user master model so its master-data lists can be bound as a screen's data context, and
 * derives a few flags from it. Each list property returns the model's own list object, so changes
 * made through these properties reach the model. The constructor scans the model's structures once
 * and sets one flag for each component kind found. It also sets IsImportPreset when the preset
 * container holds more than one item. None of these flags is recalculated later, so adding or
 * removing structures after construction leaves them as they were.
 */
using System.Collections.Generic;
using System.Linq;

using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.UserSetting
{
    /// <summary>
    /// UserSetting のデータコンテキスト用
    /// </summary>
    public class UserSetting
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserSetting(AlmUserMaster model)
        {
            // The model must be non-null and its Structures list must be non-null, because the
            // checks below dereference both without a guard.
            _model = model;
            // Each check filters Structures by one kind and sets its flag only when at least one
            // match exists; otherwise the flag keeps its default of false. For example, structures
            // of kinds 外壁 and 屋根 set IsOuter and IsRoof, and the other five flags stay false.
            if (_model.Structures.Where(x => x.StructureKind == ComponentTypes.外壁).ToList().Count > 0) IsOuter = true;
            // The checks are independent, so one structure list can set several flags at once, and
            // several structures of the same kind still set just one flag.
            if (_model.Structures.Where(x => x.StructureKind == ComponentTypes.屋根).ToList().Count > 0) IsRoof = true;
            if (_model.Structures.Where(x => x.StructureKind == ComponentTypes.ピロティ床).ToList().Count > 0) IsPiloti = true;
            if (_model.Structures.Where(x => x.StructureKind == ComponentTypes.内壁).ToList().Count > 0) IsInner = true;
            // Structures of kind 天井_床 are what set IsCeilingOrFloor.
            if (_model.Structures.Where(x => x.StructureKind == ComponentTypes.天井_床).ToList().Count > 0) IsCeilingOrFloor = true;
            if (_model.Structures.Where(x => x.StructureKind == ComponentTypes.地中壁).ToList().Count > 0) IsGroundWall = true;
            // This is the last structure-kind check. After it, only the preset count decides
            // IsImportPreset: a container with exactly one item, or none, leaves that flag false.
            if (_model.Structures.Where(x => x.StructureKind == ComponentTypes.土間床).ToList().Count > 0) IsGroundFloor = true;

            // 自動設定対象を選択
            if (_model.TextDataImportPresetContainer.Items.ToList().Count > 1) IsImportPreset = true;
        }
        #endregion

        #region プロパティ

        // ユーザーマスタ
        private AlmUserMaster _model;

        /// <summary>
        ///　条件設定
        /// </summary>
        public List<DesignDistrict> DesignDistrict { get => _model.DesignDistricts; }

        /// <summary>
        /// 外界条件
        /// </summary>
        public List<OutdoorCondition> OutdoorConditions { get => _model.OutdoorConditions; }

        /// <summary>
        /// 外界条件（時刻別）
        /// </summary>
        public List<OutdoorConditionByTime> OutdoorConditionsByTime { get => _model.OutdoorConditionsByTime; }

        /// <summary>
        /// ガラス面日射熱地域区分
        /// </summary>
        public List<GlassSurfaceSolarHeatDistrict> GlassSurfaceSolarHeatDistricts { get => _model.GlassSurfaceSolarHeatDistricts; }

        /// <summary>
        /// ガラス面透過日射熱取得値
        /// </summary>
        public List<GlassSurfaceSolarHeat> GlassSurfaceSolarHeats { get => _model.GlassSurfaceSolarHeats; }

        /// <summary>
        /// 日影曲面地域区分
        /// </summary>
        public List<SunAngleDistrict> SunAngleDistricts { get => _model.SunAngleDistricts; }

        /// <summary>
        /// 日影曲面
        /// </summary>
        public List<SunAngle> SunAngles { get => _model.SunAngles; }

        /// <summary>
        /// みかけの日影 地域区分
        /// </summary>
        public List<ApparentSunAngleDistrict> ApparentSunAngleDistricts { get => _model.ApparentSunAngleDistricts; }

        /// <summary>
        /// みかけの日影
        /// </summary>
        public List<ApparentSunAngle> ApparentSunAngles { get => _model.ApparentSunAngles; }

        /// <summary>
        /// 相当外気温度差 地域区分
        /// </summary>
        public List<EtdDistrict> EtdDistricts { get => _model.EtdDistricts; }

        /// <summary>
        /// 相当外気温度差
        /// </summary>
        public List<Etd> Etds { get => _model.Etds; }

        /// <summary>
        /// 地中温度
        /// </summary>
        public List<UndergroundTemperature> UndergroundTemps { get => _model.UndergroundTemps; }

        /// <summary>
        /// 室内条件
        /// </summary>
        public List<IndoorCondition> IndoorConditions { get => _model.IndoorConditions; }

        /// <summary>
        /// 照明電力消費量
        /// </summary>
        public List<LightingPowerConsumption> LightingPowerConsumptions { get => _model.LightingPowerConsumptions; }

        /// <summary>
        /// 在室者からの発熱
        /// </summary>
        public List<HumanCalorificValue> HumanCalorificValues { get => _model.HumanCalorificValues; }

        /// <summary>
        /// 事務機器電力消費量
        /// </summary>
        public List<OfficeMachinePowerConsumption> OfficeMachinePowerConsumptions { get => _model.OfficeMachinePowerConsumptions; }

        /// <summary>
        /// 非空調隣接室温度
        /// </summary>
        public List<NonAirconNextRoomTemperature> NonAirconNextRoomTemps { get => _model.NonAirconNextRoomTemps; }

        /// <summary>
        /// ガラス
        /// </summary>
        public List<Glass> Glasses { get => _model.Glasses; }

        /// <summary>
        /// 材質
        /// </summary>
        public List<Material> Materials { get => _model.Materials; }

        /// <summary>
        /// 構造体
        /// </summary>
        public List<StructureInfo> Structures { get => _model.Structures; }

        /// <summary>
        /// 構造体材料
        /// </summary>
        public List<StructureMaterial> StructureMaterials { get => _model.StructureMaterials; }

        /// <summary>
        /// 室タイプによる絞込みで使用（外壁を含む）
        /// </summary>
        public bool IsOuter { get; set; } = false;

        /// <summary>
        /// 室タイプによる絞込みで使用（屋根を含む）
        /// </summary>
        public bool IsRoof { get; set; } = false;

        /// <summary>
        /// 室タイプによる絞込みで使用（ピロティを含む）
        /// </summary>
        public bool IsPiloti { get; set; } = false;

        /// <summary>
        /// 室タイプによる絞込みで使用（内壁を含む）
        /// </summary>
        public bool IsInner { get; set; } = false;

        /// <summary>
        /// 室タイプによる絞込みで使用（床を含む）
        /// </summary>
        public bool IsCeilingOrFloor { get; set; } = false;

        /// <summary>
        /// 室タイプによる絞込みで使用（地中壁・柱を含む）
        /// </summary>
        public bool IsGroundWall { get; set; } = false;

        /// <summary>
        /// 室タイプによる絞込みで使用（地中床を含む）
        /// </summary>
        public bool IsGroundFloor { get; set; } = false;

        /// <summary>
        /// テキストデータ読込み時の自動設定値
        /// </summary>
        public TextDataImportPresetContainer TextDataImportPreset { get => _model.TextDataImportPresetContainer; }

        /// <summary>
        /// テキストデータ読込み時の自動設定値が複数あるか
        /// </summary>
        public bool IsImportPreset { get; set; } = false;

        #endregion

    }
}

/*
 * Combines fixed master reference data and per-user option data into an AlmDocument so the
 * document holds the fixed rows, the user rows and consistent climate district records.
 * CopyConstToDoc marks master rows read-only, makes sure every district object exists, reconciles
 * district IDs one way for documents without a program version and another way for documents with
 * one, then copies each district record with its table rows and puts the master rows at the front
 * of the document's lists. CopyUserToDoc appends the user rows to those lists, and
 * CopyUserToMaster adds user outdoor conditions to the master list. Master rows end up first
 * whatever the call order, but whether user glasses and materials come before or after the
 * GlassesArepo and MaterialsArepo rows depends on whether CopyUserToDoc runs before or after
 * CopyConstToDoc.
 */
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc
{
    /// <summary>
    /// Stateless helper class: every method mutates the objects passed to it and returns nothing,
    /// so callers see the effect only through those arguments.
    /// </summary>
    public static class CopyAlmData
    {
        #region ログオブジェクト

        /// <summary>ログオブジェクト</summary>
        private static log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        #endregion

        #region マスタデータ⇒処理結果データへ定数値項目のデータをコピー

        /// <summary>マスタデータ⇒処理結果データへ定数値項目のデータをコピー</summary>
        /// <param name="masterData">マスタデータ</param>
        /// <param name="docData">処理結果データ</param>
        public static void CopyConstToDoc(AlmMaster masterData, AlmDocument docData)
        {
            logger.Info(LogUtility.GetStartLog("masterData:{0} - docData:{1}", masterData, docData));

            // The read-only flag is set on the master list entries here, before those same lists
            // are inserted into the document's lists further down. Rows that CopyUserToDoc adds
            // are not touched by these calls.
            masterData.IndoorConditions.ForEach(x => x.IsReadOnly = true);
            masterData.LightingPowerConsumptions.ForEach(x => x.IsReadOnly = true);
            masterData.HumanCalorificValues.ForEach(x => x.IsReadOnly = true);
            masterData.OfficeMachinePowerConsumptions.ForEach(x => x.IsReadOnly = true);
            masterData.NonAirconNextRoomTemps.ForEach(x => x.IsReadOnly = true);
            masterData.Glasses.ForEach(x => x.IsReadOnly = true);
            masterData.GlassesArepo.ForEach(x => x.IsReadOnly = true);
            masterData.Materials.ForEach(x => x.IsReadOnly = true);
            masterData.MaterialsArepo.ForEach(x => x.IsReadOnly = true);

            // ブランクの場合は0を入れる
            if (docData.BuildingInfo.Direction == null)
            {
                // Only null is replaced with "0.0"; an empty string is kept as it is.
                docData.BuildingInfo.Direction = "0.0";
            }

            // 既に存在する場合は上書きしない
            if (!docData.IsExistProgramVersion())
            {
                // nullで保存される考慮
                if (docData.OutdoorCondition == null)
                {
                    // The ID assignments at the end of this branch dereference all six district
                    // objects, so each missing one is created first to avoid a null reference
                    // there.
                    docData.OutdoorCondition = new OutdoorCondition();
                }
                if (docData.GlassSurfaceSolarHeatDistrict == null)
                {
                    docData.GlassSurfaceSolarHeatDistrict = new GlassSurfaceSolarHeatDistrict();
                }
                if (docData.SunAngleDistrict == null)
                {
                    docData.SunAngleDistrict = new SunAngleDistrict();
                }
                if (docData.ApparentSunAngleDistrict == null)
                {
                    docData.ApparentSunAngleDistrict = new ApparentSunAngleDistrict();
                }
                if (docData.EtdDistrict == null)
                {
                    docData.EtdDistrict = new EtdDistrict();
                }
                if (docData.UndergroundTemp == null)
                {
                    docData.UndergroundTemp = new UndergroundTemperature();
                }
                // 【設計用外気条件区分】
                var designDict = masterData.DesignDistricts.Where(x => x.ID == docData.DesignDistrict.ID).FirstOrDefault();
                // The design district is looked up in the master by the document's ID, which gives
                // three outcomes. If it is found and the document has no matching district ID, the
                // master values overwrite the differing properties. If it is found but the IDs are
                // inconsistent, the ID is reset to -1. If it is not found, the ID is also set to
                // -1.
                if (designDict != null)
                {
                    // 地域名が合致しない。
                    if (!docData.IsExistDistrictID())
                    {
                        // 地域名で合致する地域IDを優先する。
                        ReflectionUtility.OverrideDifferentValueProperty(designDict, docData.DesignDistrict);
                    }
                    else if (!docData.IsMatchDesignDistrictIDs(designDict))
                    {
                        // 【設計用外気条件区分】の整合性がNGの場合は地域IDをリセットする。
                        docData.DesignDistrict.ID = -1;
                    }
                }
                else
                {
                    // 【設計用外気条件区分】が見つからない場合
                    docData.DesignDistrict.ID = -1;
                }
                // The six sub-district IDs are always taken from the design district's foreign-key
                // properties, which the -1 resets above do not change. Each of these IDs then
                // picks a case in the blocks below: 0 copies the default master entry, a positive
                // value looks the entry up, and a negative value leaves the document's object and
                // tables untouched.
                docData.OutdoorCondition.ID = docData.DesignDistrict.OutdoorConditionID;
                docData.GlassSurfaceSolarHeatDistrict.ID = docData.DesignDistrict.GlassSurfaceSolarHeatDistrictID;
                docData.SunAngleDistrict.ID = docData.DesignDistrict.SunAngleDistrictID;
                docData.ApparentSunAngleDistrict.ID = docData.DesignDistrict.ApparentSunAngleDistrictID;
                docData.EtdDistrict.ID = docData.DesignDistrict.EtdDistrictID;
                docData.UndergroundTemp.ID = docData.DesignDistrict.UndergroundTempID;
            }
            else
            {
                // 最新バージョンの場合、無次元日変動率をマスターから上書きコピー
                docData.NonDimensionalDayVariationRate = ReflectionUtility.CopyInstance<NonDimensionalDayVariationRate>(masterData.NonDimensionalDayVariationRate, true);
                // Only the design district is defaulted in this branch. Its sub-district IDs are
                // not copied into the six district objects, so those keep the IDs stored in the
                // document.
                if (docData.DesignDistrict.ID == 0)
                {
                    docData.DesignDistrict = ReflectionUtility.CopyInstance<DesignDistrict>(masterData.DesignDistricts[0], true);
                }
            }

            // 設計用外気条件をコピー
            if (docData.OutdoorCondition.ID == 0)
            {
                // ID 0 selects the first master outdoor condition, so the master list must not be
                // empty or indexing throws. The hourly rows are filtered by ID 1, not by the ID of
                // the copied record.
                docData.OutdoorCondition = ReflectionUtility.CopyInstance<OutdoorCondition>(masterData.OutdoorConditions[0], true);
                docData.OutdoorConditionsByTime = new List<OutdoorConditionByTime>(masterData.OutdoorConditionsByTime.FindAll(x => x.ID == 1));
            }
            else if (docData.OutdoorCondition.ID > 0)
            {
                // 最新バージョンでない場合、設計用外気条件区分はそのまま
                if (!docData.IsExistProgramVersion())
                {
                    // Documents without a version look the record up by ID. If it is found, the
                    // record and its hourly rows are replaced. If it is not found, the document
                    // keeps its stored record and rows.
                    var masterOc = masterData.OutdoorConditions.Where(x => x.ID == docData.OutdoorCondition.ID).FirstOrDefault();
                    if (masterOc != null)
                    {
                        docData.OutdoorCondition = ReflectionUtility.CopyInstance<OutdoorCondition>(masterOc, true);
                        docData.OutdoorConditionsByTime = new List<OutdoorConditionByTime>(masterData.OutdoorConditionsByTime.FindAll(x => x.ID == masterOc.ID));
                    }
                }
                // 最新バージョンの場合、設計用外気条件区分は地域名から自動設定する
                else
                {
                    // Versioned documents match by name and change only the ID, keeping the
                    // document's other fields. For example, a stored ID of 5 whose name matches a
                    // master entry with ID 7 becomes 7, and the hourly rows become a copy of the
                    // master rows with ID 7. If no name matches, nothing changes.
                    var name = docData.OutdoorCondition.Name;
                    var masterOc = masterData.OutdoorConditions.Where(x => x.Name == name).FirstOrDefault();
                    if (masterOc != null)
                    {
                        docData.OutdoorCondition.ID = masterOc.ID;
                        docData.OutdoorConditionsByTime = ReflectionUtility.CopyInstance<List<OutdoorConditionByTime>>(masterData.OutdoorConditionsByTime.FindAll(x => x.ID == masterOc.ID), true);
                    }
                }
            }

            // 日射熱取得特性区分コードをコピー
            if (docData.GlassSurfaceSolarHeatDistrict.ID == 0)
            {
                // The district ID is read after the copy, so the solar heat rows are filtered by
                // the ID of the first master district rather than by the document's original 0.
                docData.GlassSurfaceSolarHeatDistrict = ReflectionUtility.CopyInstance<GlassSurfaceSolarHeatDistrict>(masterData.GlassSurfaceSolarHeatDistricts[0], true);
                var districtID = docData.GlassSurfaceSolarHeatDistrict.ID;
                docData.GlassSurfaceSolarHeats
                    = new List<GlassSurfaceSolarHeat>(masterData.GlassSurfaceSolarHeats.FindAll(x => x.DistrictID == districtID));
            }
            else if (docData.GlassSurfaceSolarHeatDistrict.ID > 0)
            {
                // 最新バージョンでない場合、日射熱取得特性区分コードはそのまま
                if (!docData.IsExistProgramVersion())
                {
                    // A match replaces both the district record and its solar heat rows. With no
                    // match, the document keeps what it stored.
                    var masterGs = masterData.GlassSurfaceSolarHeatDistricts.Where(x => x.ID == docData.GlassSurfaceSolarHeatDistrict.ID).FirstOrDefault();
                    if (masterGs != null)
                    {
                        docData.GlassSurfaceSolarHeatDistrict = ReflectionUtility.CopyInstance<GlassSurfaceSolarHeatDistrict>(masterGs, true);
                        docData.GlassSurfaceSolarHeats
                            = new List<GlassSurfaceSolarHeat>(masterData.GlassSurfaceSolarHeats.FindAll(x => x.DistrictID == masterGs.ID));
                    }
                }
                // 最新バージョンの場合、日射熱取得特性区分は地域名から自動設定する
                else
                {
                    // Unlike the outdoor condition branch, a name match here updates only the ID;
                    // the document's GlassSurfaceSolarHeats rows are left as loaded.
                    var name = docData.GlassSurfaceSolarHeatDistrict.Name;
                    var masterGs = masterData.GlassSurfaceSolarHeatDistricts.Where(x => x.Name == name).FirstOrDefault();
                    if (masterGs != null)
                    {
                        docData.GlassSurfaceSolarHeatDistrict.ID = masterGs.ID;
                    }
                }
            }

            // 太陽位置計算表区分コードをコピー
            if (docData.SunAngleDistrict.ID == 0)
            {
                // Same defaulting as above: first master sun angle district, with its rows
                // selected by that district's ID.
                docData.SunAngleDistrict = ReflectionUtility.CopyInstance<SunAngleDistrict>(masterData.SunAngleDistricts[0], true);
                var districtID = docData.SunAngleDistrict.ID;
                docData.SunAngles
                    = new List<SunAngle>(masterData.SunAngles.FindAll(x => x.DistrictID == districtID));
            }
            else if (docData.SunAngleDistrict.ID > 0)
            {
                // 最新バージョンでない場合、太陽位置計算表区分コードはそのまま
                if (!docData.IsExistProgramVersion())
                {
                    // Lookup by ID for documents without a version; both the district and its sun
                    // angle rows are refreshed only on a match.
                    var masterSa = masterData.SunAngleDistricts.Where(x => x.ID == docData.SunAngleDistrict.ID).FirstOrDefault();
                    if (masterSa != null)
                    {
                        docData.SunAngleDistrict = ReflectionUtility.CopyInstance<SunAngleDistrict>(masterSa, true);
                        docData.SunAngles
                            = new List<SunAngle>(masterData.SunAngles.FindAll(x => x.DistrictID == masterSa.ID));
                    }
                }
                // 最新バージョンの場合、太陽位置計算表区分は地域名から自動設定する
                else
                {
                    // Name match updates the ID only; the SunAngles table is not refreshed in this
                    // branch.
                    var name = docData.SunAngleDistrict.Name;
                    var masterSa = masterData.SunAngleDistricts.Where(x => x.Name == name).FirstOrDefault();
                    if (masterSa != null)
                    {
                        docData.SunAngleDistrict.ID = masterSa.ID;
                    }
                }
            }

            // 天空日射区分コードをコピー
            if (docData.ApparentSunAngleDistrict.ID == 0)
            {
                // Defaults to the first master apparent sun angle district and filters its rows by
                // the copied ID.
                docData.ApparentSunAngleDistrict = ReflectionUtility.CopyInstance<ApparentSunAngleDistrict>(masterData.ApparentSunAngleDistricts[0], true);
                var districtID = docData.ApparentSunAngleDistrict.ID;
                docData.ApparentSunAngles
                    = new List<ApparentSunAngle>(masterData.ApparentSunAngles.FindAll(x => x.DistrictID == districtID));
            }
            else if (docData.ApparentSunAngleDistrict.ID > 0)
            {
                // 最新バージョンでない場合、天空日射区分コードはそのまま
                if (!docData.IsExistProgramVersion())
                {
                    // A match by ID replaces the district and its apparent sun angle rows;
                    // otherwise the stored data stays.
                    var masterAs = masterData.ApparentSunAngleDistricts.Where(x => x.ID == docData.ApparentSunAngleDistrict.ID).FirstOrDefault();
                    if (masterAs != null)
                    {
                        docData.ApparentSunAngleDistrict = ReflectionUtility.CopyInstance<ApparentSunAngleDistrict>(masterAs, true);
                        docData.ApparentSunAngles
                            = new List<ApparentSunAngle>(masterData.ApparentSunAngles.FindAll(x => x.DistrictID == masterAs.ID));
                    }
                }
                // 最新バージョンの場合、地域区分は地域名から自動設定する
                else
                {
                    // Only the ID follows the name match; the ApparentSunAngles rows stay as
                    // loaded.
                    var name = docData.ApparentSunAngleDistrict.Name;
                    var masterAs = masterData.ApparentSunAngleDistricts.Where(x => x.Name == name).FirstOrDefault();
                    if (masterAs != null)
                    {
                        docData.ApparentSunAngleDistrict.ID = masterAs.ID;
                    }
                }
            }

            // 相当外気温度区分コードをコピー
            if (docData.EtdDistrict.ID == 0)
            {
                // Equivalent temperature rows need a second condition: only rows whose RoomTemp is
                // ETDRoomTempType.NULL are taken, so rows for other room temperature types are
                // left out of the document.
                docData.EtdDistrict = ReflectionUtility.CopyInstance<EtdDistrict>(masterData.EtdDistricts[0], true);
                var districtID = docData.EtdDistrict.ID;
                docData.Etds
                    = new List<Etd>(masterData.Etds.FindAll(x => x.DistrictID == districtID && x.RoomTemp == ETDRoomTempType.NULL));
            }
            else if (docData.EtdDistrict.ID > 0)
            {
                // 最新バージョンでない場合、相当外気温度区分コードはそのまま
                if (!docData.IsExistProgramVersion())
                {
                    // On an ID match the district is replaced and its rows are reselected with the
                    // same RoomTemp filter as the default case.
                    var masterEt = masterData.EtdDistricts.Where(x => x.ID == docData.EtdDistrict.ID).FirstOrDefault();
                    if (masterEt != null)
                    {
                        docData.EtdDistrict = ReflectionUtility.CopyInstance<EtdDistrict>(masterEt, true);
                        docData.Etds
                            = new List<Etd>(masterData.Etds.FindAll(x => x.DistrictID == masterEt.ID && x.RoomTemp == ETDRoomTempType.NULL));
                    }
                }
                // 最新バージョンの場合、地域区分は地域名から自動設定する
                else
                {
                    // Name match updates only the ID; the Etds rows are not reselected here.
                    var name = docData.EtdDistrict.Name;
                    var masterEt = masterData.EtdDistricts.Where(x => x.Name == name).FirstOrDefault();
                    if (masterEt != null)
                    {
                        docData.EtdDistrict.ID = masterEt.ID;
                    }
                }
            }

            // 地中温度（表面温度）区分
            if (docData.UndergroundTemp.ID == 0)
            {
                // Unlike the other districts, the default comes from index 1, so the master list
                // needs at least two entries. No table rows are attached to this district.
                docData.UndergroundTemp = ReflectionUtility.CopyInstance<UndergroundTemperature>(masterData.UndergroundTemps[1], true);
            }
            else if (docData.UndergroundTemp.ID > 0)
            {
                // 最新バージョンでない場合、地中温度（表面温度）区分はそのまま
                if (!docData.IsExistProgramVersion())
                {
                    // Replaces the stored record only when the ID exists in the master.
                    var masterUg = masterData.UndergroundTemps.Where(x => x.ID == docData.UndergroundTemp.ID).FirstOrDefault();
                    if (masterUg != null)
                    {
                        docData.UndergroundTemp = ReflectionUtility.CopyInstance<UndergroundTemperature>(masterUg, true);
                    }
                }
                // 最新バージョンの場合、地中温度（表面温度）区分は地域名から自動設定する
                else
                {
                    // Name match changes only the ID, keeping the document's other values.
                    var name = docData.UndergroundTemp.Name;
                    var masterUg = masterData.UndergroundTemps.Where(x => x.Name == name).FirstOrDefault();
                    if (masterUg != null)
                    {
                        docData.UndergroundTemp.ID = masterUg.ID;
                    }
                }
            }

            // マスタデータ⇒処理結果データのコピー
            // 室内条件
            docData.IndoorConditions.InsertRange(0, masterData.IndoorConditions);

            // 照明発熱
            docData.LightingPowerConsumptions.InsertRange(0, masterData.LightingPowerConsumptions);

            // 人体発熱
            docData.HumanCalorificValues.InsertRange(0, masterData.HumanCalorificValues);

            // 機器発熱
            docData.OfficeMachinePowerConsumptions.InsertRange(0, masterData.OfficeMachinePowerConsumptions);

            // 非空調隣室冷房最盛期平均温度
            docData.NonAirconNextRoomTemps.InsertRange(0, masterData.NonAirconNextRoomTemps);

            // ガラス仕様
            docData.Glasses.InsertRange(0, masterData.Glasses);

            // ガラスは、注意書きを保持するために、最後に専用行を追加しておく
            docData.Glasses.InsertRange(docData.Glasses.Count,masterData.GlassesArepo);

            // 材料仕様
            docData.Materials.InsertRange(0, masterData.Materials);

            // 材料に、注意書きを保持するために、最後に専用行を追加しておく
            docData.Materials.InsertRange(docData.Materials.Count,masterData.MaterialsArepo);

            // By this point every master list has been inserted at index 0, ahead of any rows the
            // document already had. Glasses and materials additionally end with the GlassesArepo
            // and MaterialsArepo rows, appended after all rows present at that moment.
            logger.Info(LogUtility.GetEndLog("masterData:{0} - docData:{1}", masterData, docData));
        }
        #endregion

        #region ユーザオプションデータ⇒処理結果データへ定数値項目のデータをコピー

        /// <summary>ユーザオプションデータ⇒処理結果データへ定数値項目のデータをコピー</summary>
        /// <param name="userData">ユーザオプションデータ</param>
        /// <param name="docData">処理結果データ</param>
        public static void CopyUserToDoc(AlmUserMaster userData, AlmDocument docData)
        {
            logger.Info(LogUtility.GetStartLog("userData:{0} - docData:{1}", userData, docData));

            // ユーザごとの場合建物名を標示
            docData.Information = ReflectionUtility.CopyInstance<Information>(userData.Information, true);
            // Information was just replaced with a copy of the user's record, discarding the
            // document's previous one. The user rows are appended with AddRange, so after
            // CopyConstToDoc they follow the glass and material note rows, which are no longer
            // last.
            docData.IndoorConditions.AddRange(userData.IndoorConditions);
            docData.LightingPowerConsumptions.AddRange(userData.LightingPowerConsumptions);
            docData.HumanCalorificValues.AddRange(userData.HumanCalorificValues);
            docData.OfficeMachinePowerConsumptions.AddRange(userData.OfficeMachinePowerConsumptions);
            docData.NonAirconNextRoomTemps.AddRange(userData.NonAirconNextRoomTemps);
            docData.Glasses.AddRange(userData.Glasses);
            docData.Materials.AddRange(userData.Materials);

            logger.Info(LogUtility.GetEndLog("userData:{0} - docData:{1}", userData, docData));
        }
        #endregion

        #region ユーザオプションデータ⇒マスタデータへコピー

        /// <summary>ユーザオプションデータ⇒マスタデータへ外気条件をコピー</summary>
        /// <param name="userData">ユーザオプションデータ</param>
        /// <param name="masterData">マスタデータ</param>
        public static void CopyUserToMaster(AlmUserMaster userData, AlmMaster masterData)
        {
            // User outdoor conditions are appended after the master entries. The lookups in
            // CopyConstToDoc use FirstOrDefault, so a master entry wins over a user entry with the
            // same ID or name. User entries can only be found there if this method runs first.
            masterData.OutdoorConditions.AddRange(userData.OutdoorConditions);
        }
        #endregion
    }
}

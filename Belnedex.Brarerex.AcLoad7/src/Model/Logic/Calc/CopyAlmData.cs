/*
 * Merges reference tables from a master table and a user table into a design document.
 * CopyConstToDoc marks the master rows read-only and, for a document with no program version,
 * creates any missing district objects and checks its design district against the master. It then
 * resolves each district selection (outdoor condition, glass solar heat, sun angle, apparent sun
 * angle, ETD, underground temperature) to a master copy and that district's rows, and puts the
 * master lists at the front of the document lists. CopyUserToDoc replaces Information and appends
 * the user lists at the end. Both methods change docData in place and share one logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc
{
    /// <summary>
    /// 設計条件、設計対象室データコピークラス
    /// </summary>
    public static class CopyAlmData
    {
        #region メンバー

        /// <summary>
        /// The logger is named after the declaring type, found by reflection, and both methods
        /// write their start and end entries to it.
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        #endregion

        #region メソッド

        /// <summary>
        /// マスターテーブルから設計条件にデータをコピーする
        /// </summary>
        /// <param name="masterData"></param>
        /// <param name="docData"></param>
        public static void CopyConstToDoc(AlmMaster masterData, AlmDocument docData)
        {
            // Start and end entries are built from the same format string and arguments, so each
            // call is bracketed in the log.
            logger.LogInformation(LogUtility.GetStartLog("masterData:{0} - docData:{1}", masterData, docData));
            // マスター設定
            masterData.IndoorConditions.ForEach(x => { x.IsReadOnly = true; });
            // The flag is set on the master lists themselves before they are inserted further
            // down, so the master rows placed in the document already carry IsReadOnly = true;
            // DesignDistricts and the district tables are not flagged.
            masterData.LightingPowerConsumptions.ForEach(x => { x.IsReadOnly = true; });
            masterData.HumanCalorificValues.ForEach(x => { x.IsReadOnly = true; });
            masterData.OfficeMachinePowerConsumptions.ForEach(x => { x.IsReadOnly = true; });
            masterData.NonAirconNextRoomTemps.ForEach(x => { x.IsReadOnly = true; });
            masterData.Glasses.ForEach(x => { x.IsReadOnly = true; });
            masterData.GlassesArepo.ForEach(x => { x.IsReadOnly = true; });
            masterData.Materials.ForEach(x => { x.IsReadOnly = true; });
            masterData.MaterialsArepo.ForEach(x => { x.IsReadOnly = true; });

            // A missing direction becomes the string "0.0".
            if (docData.BuildingInfo.Direction == null)
                docData.BuildingInfo.Direction = "0.0";

            // 元日本語バージョン後互換性のため追加処理
            if (docData.IsExistProgramVersion() == false)
            {
                // Documents with no program version may lack these district objects; each one is
                // created empty so that the ID assignments at the end of this block and the ID
                // tests below do not meet null.
                if (docData.OutdoorCondition == null) docData.OutdoorCondition = new Model.Entity.OutdoorCondition();
                if (docData.GlassSurfaceSolarHeatDistrict == null) docData.GlassSurfaceSolarHeatDistrict = new Model.Entity.GlassSurfaceSolarHeatDistrict();
                if (docData.SunAngleDistrict == null) docData.SunAngleDistrict = new Model.Entity.SunAngleDistrict();
                if (docData.ApparentSunAngleDistrict == null) docData.ApparentSunAngleDistrict = new Model.Entity.ApparentSunAngleDistrict();
                if (docData.EtdDistrict == null) docData.EtdDistrict = new Model.Entity.EtdDistrict();
                if (docData.UndergroundTemp == null) docData.UndergroundTemp = new Model.Entity.UndergroundTemperature();

                // Finds the master district with the same ID as the document's district;
                // FirstOrDefault gives null when none matches. docData.DesignDistrict must not be
                // null here.
                var designDistrict = masterData.DesignDistricts.Where(x => x.ID == docData.DesignDistrict.ID).FirstOrDefault();
                if(designDistrict != null)
                {
                    // 設計対象地域IDが存在しない場合
                    if(docData.IsExistDistrictID() == false)
                    {
                        // Only reached when the ID is in the master but IsExistDistrictID reports
                        // false; the matching master district and the document's district are
                        // passed to OverrideDifferentValueProperty.
                        ReflectionUtility.OverrideDifferentValueProperty(designDistrict, docData.DesignDistrict);
                    }
                    // 設計対象地域IDが存在してマスターと一致しない場合は「その他」へ
                    else if(docData.IsMatchDesignDistrictIDs(designDistrict) == false)
                    {
                        // Only the district's own ID changes; the sub-district IDs it holds are
                        // left as they were and are still used just below.
                        docData.DesignDistrict.ID = -1;
                    }
                    // 設計対象地域IDが存在してマスターと一致する場合は何もしない
                }
                else
                {
                    // 設計対象地域IDがマスターに定義されていない場合は「その他」へ
                    docData.DesignDistrict.ID = -1;
                }

                // The sub-district IDs now come from the design district, and each section below
                // acts on them: 0 takes the first master entry, a positive ID looks up that master
                // entry, and a negative ID leaves the document's data alone. Example:
                // EtdDistrictID 3 copies the master ETD district 3 and its rows with DistrictID 3.
                docData.OutdoorCondition.ID = docData.DesignDistrict.OutdoorConditionID;
                docData.GlassSurfaceSolarHeatDistrict.ID = docData.DesignDistrict.GlassSurfaceSolarHeatDistrictID;
                docData.SunAngleDistrict.ID = docData.DesignDistrict.SunAngleDistrictID;
                docData.ApparentSunAngleDistrict.ID = docData.DesignDistrict.ApparentSunAngleDistrictID;
                docData.EtdDistrict.ID = docData.DesignDistrict.EtdDistrictID;
                docData.UndergroundTemp.ID = docData.DesignDistrict.UndergroundTempID;
            }
            else if (docData.DesignDistrict.ID == 0)
            {
                // For a versioned document, district ID 0 is replaced by a copy of the first
                // master district; the sub-district objects are not reset from it here.
                docData.DesignDistrict = ReflectionUtility.CopyInstance<Model.Entity.DesignDistrict>(masterData.DesignDistricts[0], true);
            }

            // マスターデータから設計対象地域のデータを取得しコピー
            // 0:定常設計用 1:日変化設計用
            if (docData.OutdoorCondition.ID == 0)
            {
                // ID 0 copies the first master outdoor condition, but the by-time rows are always
                // those with ID 1, whichever entry was copied.
                docData.OutdoorCondition = ReflectionUtility.CopyInstance<Model.Entity.OutdoorCondition>(masterData.OutdoorConditions[0], true);
                docData.OutdoorConditionsByTime = new List<Model.Entity.OutdoorConditionByTime>(masterData.OutdoorConditionsByTime.FindAll(x => x.ID == 1));
            }
            else if (docData.OutdoorCondition.ID > 0 && docData.IsExistProgramVersion() == false)
            {
                // The positive-ID lookup runs only for documents with no program version, so a
                // versioned document keeps its stored data. When no master entry matches, the
                // document's object and rows stay unchanged. The sections below follow the same
                // pattern.
                var masterOc = masterData.OutdoorConditions.Where(x => x.ID == docData.OutdoorCondition.ID).FirstOrDefault();
                if (masterOc != null)
                {
                    docData.OutdoorCondition = ReflectionUtility.CopyInstance<Model.Entity.OutdoorCondition>(masterOc, true);
                    docData.OutdoorConditionsByTime = new List<Model.Entity.OutdoorConditionByTime>(masterData.OutdoorConditionsByTime.FindAll(x => x.ID == masterOc.ID));
                }
            }

            // ガラス面日射熱取得
            // 0:その他
            if (docData.GlassSurfaceSolarHeatDistrict.ID == 0)
            {
                // The ID is read after the copy, so the rows are filtered by the copied master
                // district's ID, held in a local for the lambda.
                docData.GlassSurfaceSolarHeatDistrict = ReflectionUtility.CopyInstance<Model.Entity.GlassSurfaceSolarHeatDistrict>(masterData.GlassSurfaceSolarHeatDistricts[0], true);
                int glassDistrictID = docData.GlassSurfaceSolarHeatDistrict.ID;
                docData.GlassSurfaceSolarHeats = new List<Model.Entity.GlassSurfaceSolarHeat>(masterData.GlassSurfaceSolarHeats.FindAll(x => x.DistrictID == glassDistrictID));
            }
            else if(docData.GlassSurfaceSolarHeatDistrict.ID > 0 && docData.IsExistProgramVersion() == false)
            {
                var masterGs = masterData.GlassSurfaceSolarHeatDistricts.Where(x => x.ID == docData.GlassSurfaceSolarHeatDistrict.ID).FirstOrDefault();
                if(masterGs != null)
                {
                    docData.GlassSurfaceSolarHeatDistrict = ReflectionUtility.CopyInstance<Model.Entity.GlassSurfaceSolarHeatDistrict>(masterGs, true);
                    docData.GlassSurfaceSolarHeats = new List<Model.Entity.GlassSurfaceSolarHeat>(masterData.GlassSurfaceSolarHeats.FindAll(x => x.DistrictID == masterGs.ID));
                }
            }

            // 太陽高度
            // 0:その他
            if (docData.SunAngleDistrict.ID == 0)
            {
                // Same pattern as the glass section: the copied first master entry's ID selects
                // the SunAngles rows.
                docData.SunAngleDistrict = ReflectionUtility.CopyInstance<Model.Entity.SunAngleDistrict>(masterData.SunAngleDistricts[0], true);
                int angleDistrictID = docData.SunAngleDistrict.ID;
                docData.SunAngles = new List<Model.Entity.SunAngle>(masterData.SunAngles.FindAll(x => x.DistrictID == angleDistrictID));
            }
            else if(docData.SunAngleDistrict.ID > 0 && docData.IsExistProgramVersion() == false)
            {
                var masterSa = masterData.SunAngleDistricts.Where(x => x.ID == docData.SunAngleDistrict.ID).FirstOrDefault();
                if (masterSa != null)
                {
                    docData.SunAngleDistrict = ReflectionUtility.CopyInstance<Model.Entity.SunAngleDistrict>(masterSa, true);
                    docData.SunAngles = new List<Model.Entity.SunAngle>(masterData.SunAngles.FindAll(x => x.DistrictID == masterSa.ID));
                }
            }

            // 見掛け上の太陽高度
            if (docData.ApparentSunAngleDistrict.ID == 0)
            {
                // Apparent sun angles follow the same pattern, with rows filtered on DistrictID.
                docData.ApparentSunAngleDistrict = ReflectionUtility.CopyInstance<Model.Entity.ApparentSunAngleDistrict>(masterData.ApparentSunAngleDistricts[0], true);
                int apparentID = docData.ApparentSunAngleDistrict.ID;
                docData.ApparentSunAngles = new List<Model.Entity.ApparentSunAngle>(masterData.ApparentSunAngles.FindAll(x => x.DistrictID == apparentID));
            }
            else if (docData.ApparentSunAngleDistrict.ID > 0 && docData.IsExistProgramVersion() == false)
            {
                var masterAs = masterData.ApparentSunAngleDistricts.Where(x => x.ID == docData.ApparentSunAngleDistrict.ID).FirstOrDefault();
                if (masterAs != null)
                {
                    docData.ApparentSunAngleDistrict = ReflectionUtility.CopyInstance<Model.Entity.ApparentSunAngleDistrict>(masterAs, true);
                    docData.ApparentSunAngles = new List<Model.Entity.ApparentSunAngle>(masterData.ApparentSunAngles.FindAll(x => x.DistrictID == masterAs.ID));
                }
            }

            // 相当外気温度
            // 0:その他
            if (docData.EtdDistrict.ID == 0)
            {
                docData.EtdDistrict = ReflectionUtility.CopyInstance<Model.Entity.EtdDistrict>(masterData.EtdDistricts[0], true);
                int etdID = docData.EtdDistrict.ID;
                // ETD rows are also limited to the 室温26 room-temperature type, in both this branch
                // and the lookup branch.
                docData.Etds = new List<Model.Entity.Etd>(masterData.Etds.FindAll(x => x.DistrictID == etdID && x.RoomTemp == ETDRoomTempType.室温26));
            }
            else if (docData.EtdDistrict.ID > 0 && docData.IsExistProgramVersion() == false)
            {
                var masterEt = masterData.EtdDistricts.Where(x => x.ID == docData.EtdDistrict.ID).FirstOrDefault();
                if (masterEt != null)
                {
                    docData.EtdDistrict = ReflectionUtility.CopyInstance<Model.Entity.EtdDistrict>(masterEt, true);
                    docData.Etds = new List<Model.Entity.Etd>(masterData.Etds.FindAll(x => x.DistrictID == masterEt.ID && x.RoomTemp == ETDRoomTempType.室温26));
                }
            }

            // 比較的広い床面積に用いる地表面温度
            // 1:その他
            if (docData.UndergroundTemp.ID == 0)
            {
                // Unlike the other tables, ID 0 takes the second master entry (index 1), so the
                // master list needs at least two entries. No per-district row list is copied for
                // this table.
                docData.UndergroundTemp = ReflectionUtility.CopyInstance<Model.Entity.UndergroundTemperature>(masterData.UndergroundTemps[1], true);
            }
            else if (docData.UndergroundTemp.ID > 0 && docData.IsExistProgramVersion() == false)
            {
                var u = masterData.UndergroundTemps.Where(x => x.ID == docData.UndergroundTemp.ID).FirstOrDefault();
                if (u != null)
                {
                    docData.UndergroundTemp = ReflectionUtility.CopyInstance<Model.Entity.UndergroundTemperature>(u, true);
                }
            }

            // マスターの配列をドキュメントの先頭に挿入
            // 室用途条件
            docData.IndoorConditions.InsertRange(0, masterData.IndoorConditions);
            // 照明用途別使用密度
            docData.LightingPowerConsumptions.InsertRange(0, masterData.LightingPowerConsumptions);
            // 人体発熱量
            docData.HumanCalorificValues.InsertRange(0, masterData.HumanCalorificValues);
            // 事務機器発熱量
            docData.OfficeMachinePowerConsumptions.InsertRange(0, masterData.OfficeMachinePowerConsumptions);
            // 非空調隣室温度
            docData.NonAirconNextRoomTemps.InsertRange(0, masterData.NonAirconNextRoomTemps);

            // ガラス（設計対象室に保存する前に設計対象室で定義されているデータが配置される必要がある為後回し）
            docData.Glasses.InsertRange(0, masterData.Glasses);
            // The Arepo glasses go after the document's own glasses, giving master, document, then
            // master Arepo. Example: 2 master, 3 document and 1 Arepo glass end up at indexes 0–1,
            // 2–4 and 5. Nothing here removes earlier rows, so running this method twice on one
            // document inserts the master rows twice.
            docData.Glasses.InsertRange(docData.Glasses.Count, masterData.GlassesArepo);

            // 材質（設計対象室に保存する前に設計対象室で定義されているデータが配置される必要がある為後回し）
            docData.Materials.InsertRange(0, masterData.Materials);
            // Materials are ordered the same way: master materials, the document's own, then the
            // master Arepo materials.
            docData.Materials.InsertRange(docData.Materials.Count, masterData.MaterialsArepo);

            // The end entry logs both arguments again after all the changes above.
            logger.LogInformation(LogUtility.GetEndLog("masterData:{0} - docData:{1}", masterData, docData));
        }

        /// <summary>
        /// ユーザーテーブルから設計条件にデータをコピーする
        /// </summary>
        /// <param name="userData"></param>
        /// <param name="docData"></param>
        public static void CopyUserToDoc(AlmUserMaster userData, AlmDocument docData)
        {
            // Unlike the master rows, the user rows get no read-only flag. If CopyConstToDoc ran
            // first, each user list lands after the master rows and the document's own rows; user
            // glasses and materials also come after the master Arepo rows.
            logger.LogInformation(LogUtility.GetStartLog("userData:{0} - docData:{1}", userData, docData));

            // 基本情報の上書き
            docData.Information = ReflectionUtility.CopyInstance<Model.Entity.Information>(userData.Information, true);

            // ドキュメント末尾へのユーザー配列の追加
            // 室用途条件
            docData.IndoorConditions.AddRange(userData.IndoorConditions);
            // 照明用途別使用密度
            docData.LightingPowerConsumptions.AddRange(userData.LightingPowerConsumptions);
            // 人体発熱量
            docData.HumanCalorificValues.AddRange(userData.HumanCalorificValues);
            // 事務機器発熱量
            docData.OfficeMachinePowerConsumptions.AddRange(userData.OfficeMachinePowerConsumptions);
            // 非空調隣室温度
            docData.NonAirconNextRoomTemps.AddRange(userData.NonAirconNextRoomTemps);

            // ガラス（設計対象室に保存する前に設計対象室で定義されているデータが配置される必要がある為後回し）
            docData.Glasses.AddRange(userData.Glasses);

            // 材質（設計対象室に保存する前に設計対象室で定義されているデータが配置される必要がある為後回し）
            docData.Materials.AddRange(userData.Materials);

            // The user lists are only appended, so a second call adds the same user rows again.
            logger.LogInformation(LogUtility.GetEndLog("userData:{0} - docData:{1}", userData, docData));
        }

        #endregion
    }
}

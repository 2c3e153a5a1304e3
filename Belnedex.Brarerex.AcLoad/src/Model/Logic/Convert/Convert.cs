/*
 * Brings a document saved by an older version in line with the current one by rewriting it in
 * place against the master data. It first sets fixed building values. For each district-style
 * reference it either refreshes the record and its child rows from the matching master entry, or
 * sets the ID to -1 when the master has no match. It then recomputes room lighting figures from
 * the document's own lighting table. Finally it moves non-air-conditioned neighbour rooms that use
 * ID 7 onto one newly added entry.
 */
using System;
using System.Linq;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Convert
{
	/// <summary>
	/// Holds no state; all work runs through the static entry point.
	/// </summary>
	static class Convert
	{
		/// <summary>
		/// 新バージョンアップに伴うファイルの子IDを変更しないと不具合が発生するため変更するメソッド呼び出し
		/// </summary>
		public static void ConvertToJson(AlmDocument docData, AlmMaster masterData)
		{
			// Only the conversion into the current format is performed here.
			convertR3toH30(docData, masterData);
		}

		/// <summary>
		/// R3からH30に変更するメソッド(子IDを元に変更する)
		/// </summary>
		private static void convertR3toH30(AlmDocument docData, AlmMaster masterData)
		{
			// These two values are overwritten unconditionally, whatever the loaded file held.
			docData.BuildingInfo.HumanRound = HumanRoundType.Kokuritu;
			docData.BuildingInfo.DesignOutdoorAir = 100;
			#region 元の外気条件IDが-1以外の場合
			// An ID of -1 means no master link, so such records are left as they are; the
			// not-found branch below writes -1, so a second run skips it.
			if (docData.OutdoorCondition.ID != -1)
			{
				// FirstOrDefault yields null when the master has no entry with this ID, which
				// selects the else branch.
				OutdoorCondition archiveOutdoorCondition = masterData.OutdoorConditions.FirstOrDefault(x => x.ID == docData.OutdoorCondition.ID);
				if (archiveOutdoorCondition != null)
				{
					// The master entry and the document's entry are handed to
					// ReflectionUtility.OverrideProperty before the child rows are rebuilt.
					ReflectionUtility.OverrideProperty(archiveOutdoorCondition, docData.OutdoorCondition);
					// The filter still matches on docData.OutdoorCondition.ID, which was found
					// equal to the master ID. FindAll returns a new list, so the document's list
					// object is never the master's. Unlike the district sections below, these rows
					// match on ID, not DistrictID.
					docData.OutdoorConditionsByTime = new System.Collections.Generic.List<OutdoorConditionByTime>(masterData.OutdoorConditionsByTime.FindAll(x => x.ID == docData.OutdoorCondition.ID));
				}
				else
				{
					// The child rows are relinked to -1 as well, so the parent and its rows keep
					// the same ID.
					docData.OutdoorCondition.ID = -1;
					docData.OutdoorConditionsByTime.ForEach(x => { x.ID = -1; });
				}
			}
			#endregion

			#region 元のガラス面日射熱量地域IDが-1以外の場合
			if (docData.GlassSurfaceSolarHeatDistrict.ID != -1)
			{
				GlassSurfaceSolarHeatDistrict archiveGlassSurfaceSolarHeatDistrict = masterData.GlassSurfaceSolarHeatDistricts.FirstOrDefault(x => x.ID == docData.GlassSurfaceSolarHeatDistrict.ID);
				if (archiveGlassSurfaceSolarHeatDistrict != null)
				{
					ReflectionUtility.OverrideProperty(archiveGlassSurfaceSolarHeatDistrict, docData.GlassSurfaceSolarHeatDistrict);
					docData.GlassSurfaceSolarHeats = new System.Collections.Generic.List<GlassSurfaceSolarHeat>(masterData.GlassSurfaceSolarHeats.FindAll(x => x.DistrictID == docData.GlassSurfaceSolarHeatDistrict.ID));
				}
				else
				{
					docData.GlassSurfaceSolarHeatDistrict.ID = -1;
					docData.GlassSurfaceSolarHeats.ForEach(x => { x.DistrictID = -1; });
				}
			}
			#endregion

			#region 元の太陽位置地域IDが-1以外の場合
			if (docData.SunAngleDistrict.ID != -1)
			{
				SunAngleDistrict archiveSunAngleDistrict = masterData.SunAngleDistricts.FirstOrDefault(x => x.ID == docData.SunAngleDistrict.ID);
				if (archiveSunAngleDistrict != null)
				{
					ReflectionUtility.OverrideProperty(archiveSunAngleDistrict, docData.SunAngleDistrict);
					docData.SunAngles = new System.Collections.Generic.List<SunAngle>(masterData.SunAngles.FindAll(x => x.DistrictID == docData.SunAngleDistrict.ID));
				}
				else
				{
					docData.SunAngleDistrict.ID = -1;
					docData.SunAngles.ForEach(x => { x.DistrictID = -1; });
				}
			}
			#endregion

			#region 元の見掛け上の太陽位置地域IDが-1以外の場合
			if (docData.ApparentSunAngleDistrict.ID != -1)
			{
				ApparentSunAngleDistrict archiveApparentSunAngleDistrict = masterData.ApparentSunAngleDistricts.FirstOrDefault(x => x.ID == docData.ApparentSunAngleDistrict.ID);
				if (archiveApparentSunAngleDistrict != null)
				{
					ReflectionUtility.OverrideProperty(archiveApparentSunAngleDistrict, docData.ApparentSunAngleDistrict);
					docData.ApparentSunAngles = new System.Collections.Generic.List<ApparentSunAngle>(masterData.ApparentSunAngles.FindAll(x => x.DistrictID == docData.ApparentSunAngleDistrict.ID));
				}
				else
				{
					docData.ApparentSunAngleDistrict.ID = -1;
					docData.ApparentSunAngles.ForEach(x => { x.DistrictID = -1; });
				}
			}
			#endregion

			#region 元のETD地域IDが-1以外の場合
			if (docData.EtdDistrict.ID != -1)
			{
				EtdDistrict archiveEtdDistrict = masterData.EtdDistricts.FirstOrDefault(x => x.ID == docData.EtdDistrict.ID);
				if (archiveEtdDistrict != null)
				{
					ReflectionUtility.OverrideProperty(archiveEtdDistrict, docData.EtdDistrict);
					// ETD rows are taken only for the district and only where RoomTemp is
					// EtdTwenty6. Rows with other room temperatures are dropped from the document.
					docData.Etds = new System.Collections.Generic.List<Etd>(masterData.Etds.FindAll(x => x.DistrictID == docData.EtdDistrict.ID && x.RoomTemp == ETDRoomTempType.EtdTwenty6));
				}
				else
				{
					docData.EtdDistrict.ID = -1;
					docData.Etds.ForEach(x => { x.DistrictID = -1; });
				}
			}
			#endregion

			#region 元の地中温度IDが-1以外の場合
			// Underground temperature has no child list, so only the record itself is refreshed or
			// unlinked.
			if (docData.UndergroundTemp.ID != -1)
			{
				UndergroundTemperature archiveUndergroundTemp = masterData.UndergroundTemps.FirstOrDefault(x => x.ID == docData.UndergroundTemp.ID);
				if (archiveUndergroundTemp != null)
				{
					ReflectionUtility.OverrideProperty(archiveUndergroundTemp, docData.UndergroundTemp);
				}
				else
				{
					docData.UndergroundTemp.ID = -1;
				}
			}
			#endregion

			#region 照明
			foreach (var room in docData.Rooms)
			{
				// Rooms whose lighting ID is 0 or Constant.RoomLightShohi keep their values. The
				// lookup uses the document's LightingPowerConsumptions, not the master.
				if (room.LightingLoadRoomID != Constant.RoomLightShohi && room.LightingLoadRoomID != 0)
				{
					var archive = docData.LightingPowerConsumptions.Find(x => x.ID == room.LightingLoadRoomID);
					if (archive != null)
					{
						// A null lighting type leaves the room untouched. Standard illumination is
						// copied for any non-null type, but the power figure changes only for the
						// five types in the switch.
						if (room.LightingLoadType != null)
						{
							room.LightingLoadStandardIllumination = archive.StandardIllumination;
							switch (room.LightingLoadType)
							{
								case LightingLoadType.FluorescentUnderOpen:
									room.LightingLoadPowerConsumption = archive.FluorescentUnderOpenPowerConsumption;
									break;
								case LightingLoadType.FluorescentLouver:
									room.LightingLoadPowerConsumption = archive.FluorescentLouverPowerConsumption;
									break;
								case LightingLoadType.FluorescentAcrylicCover:
									room.LightingLoadPowerConsumption = archive.FluorescentAcrylicCoverPowerConsumption;
									break;
								case LightingLoadType.LedUnderOpen:
									room.LightingLoadPowerConsumption = archive.LedUnderOpenPowerConsumption;
									break;
								case LightingLoadType.LedLouver:
									room.LightingLoadPowerConsumption = archive.LedLouverPowerConsumption;
									break;
							}
						}
					}
				}
			}
			#endregion

			#region 子ID（非空調隣室）を元に変更する
			// Where is deferred, so Any and the foreach below each re-read RoomStructures.
			System.Collections.Generic.IEnumerable<RoomStructure> ambientTemperatureRoomList = docData.RoomStructures.Where(roomst => roomst.NonAirconNextRoomID == 7);
			if (ambientTemperatureRoomList.Any())
			{
				// IDが7のデータが1件でもあれば処理
				var ambientTemperatureData = new NonAirconNextRoomTemperature();
				// One entry is created however many structures match, and every match is pointed
				// at its single new ID.
				ambientTemperatureData.ID = Presentation.Content.IndoorData.NonAirconRoomDc.NewID();
				ambientTemperatureData.Name = "事務室/倉庫ほか";
				ambientTemperatureData.SummerExpression = "0.3 * (to - ti)";
				ambientTemperatureData.WinterExpression = "0.3 * (ti - to)";
				ambientTemperatureData.ViewOrder = 999;
				// The entry is added before relinking, so each relinked structure refers to an
				// entry present in the document.
				docData.NonAirconNextRoomTemps.Add(ambientTemperatureData);
				foreach (RoomStructure d in ambientTemperatureRoomList)
				{
					d.NonAirconNextRoomID = ambientTemperatureData.ID;
				}
			}
			#endregion
		}
	}
}

/*
 * Reads the master data JSON that ships with the program and checks that it holds what the load
 * calculation needs. The first test follows every design district to the outdoor condition, solar,
 * ETD, sun angle and underground temperature tables it names. It requires each lookup to find
 * exactly one row, or the stated number of rows. The second test checks how the ceiling
 * temperature correction rate is taken from the table for a given ceiling height.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.CommonEntity;
using Xunit;
using static Belnedex.CommonEntity.Building;

namespace Brarerex.Tests.AppData
{
    /// <summary>
    /// The master data shipped with the program (BrarerexAL/AlmConstantData.json), read
    /// the way DocumentManager reads it (EntityBase.DeserializeJsonFile&lt;AlmMaster&gt;).
    /// </summary>
    public class MasterDataTests
    {
        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, so the JSON is found by
        /// going two folders up from the test source folder, not from the build output folder; the
        /// source tree must be present when the tests run.
        /// </summary>
        private static AlmMaster load([CallerFilePath] string here = "")
        {
            string path = Path.Combine(Path.GetDirectoryName(here), "..", "..", "BrarerexAL", "AlmConstantData.json");
            return EntityBase.DeserializeJsonFile<AlmMaster>(path);
        }

        [Fact]
        public void EveryDesignDistrictHasTheTablesTheCalculationReads()
        {
            var m = load();
            Assert.True(m.DesignDistricts.Count >= 2);
            // a new document takes UndergroundTemps[1] and the hourly rows of outdoor condition 1
            Assert.Equal(m.DesignDistricts[0].UndergroundTempID, m.UndergroundTemps[1].ID);
            Assert.Equal(1, m.OutdoorConditions[0].ID);

            // 18 directions: 日影 and 水平, then the 16 consecutive enum values starting at N.
            var directions = new[] { DirectionTypes.日影, DirectionTypes.水平 }.Concat(Enumerable.Range((int)DirectionTypes.N, 16).Select(i => (DirectionTypes)i)).ToList();
            foreach (var d in m.DesignDistricts)
            {
                // Single throws when the district's outdoor condition is missing or duplicated, so
                // a broken reference fails here.
                var oc = m.OutdoorConditions.Single(x => x.ID == d.OutdoorConditionID);
                // The results are discarded: these calls only check that the prevailing wind can
                // be found for both seasons without throwing.
                oc.MostWindDirection(SeasonType.夏期);
                oc.MostWindDirection(SeasonType.冬期);
                // TimeIndex 0–3 are the four summer hours; each hourly row must repeat the
                // dry-bulb temperature that the condition itself reports for that hour.
                for (int t = 0; t < 4; t++)
                {
                    var byTime = m.OutdoorConditionsByTime.Single(x => x.ID == oc.ID && x.Season == SeasonType.夏期 && x.TimeIndex == t);
                    Assert.Equal(oc.DB(SeasonType.夏期, t), byTime.DB);
                }
                // The winter night temperature must equal the winter hourly row with TimeIndex 1.
                Assert.Equal(oc.WinterDBNight, m.OutdoorConditionsByTime.Single(x => x.ID == oc.ID && x.Season == SeasonType.冬期 && x.TimeIndex == 1).DB);

                foreach (var dir in directions)
                {
                    Assert.NotNull(m.GlassSurfaceSolarHeats.Single(x => x.DistrictID == d.GlassSurfaceSolarHeatDistrictID && x.Season == SeasonType.夏期 && x.Direction == dir).At12);
                    Assert.Single(m.ApparentSunAngles, x => x.DistrictID == d.ApparentSunAngleDistrictID && x.Direction == dir && x.AngleType == ApparentSunAngleType.高度);
                    // Wall types 1 to 6 are cast to ETDWallType, so every one of them needs a 14時
                    // value in the 26℃ table for each direction.
                    for (int w = 1; w <= 6; w++)
                    {
                        Assert.NotNull(m.Etds.Single(x => x.DistrictID == d.EtdDistrictID && x.RoomTemp == ETDRoomTempType.室温26 && x.WallType == (ETDWallType)w && x.Direction == dir).At14);
                    }
                }
                // Each district must have exactly two sun angle rows.
                Assert.Equal(2, m.SunAngles.Count(x => x.DistrictID == d.SunAngleDistrictID));
                Assert.NotNull(m.UndergroundTemps.Single(x => x.ID == d.UndergroundTempID).Value(UndergroundDepthType.深さ10m));
            }

            Assert.NotEmpty(m.IndoorConditions);
            Assert.NotEmpty(m.LightingPowerConsumptions);
            Assert.NotEmpty(m.HumanCalorificValues);
            Assert.NotEmpty(m.OfficeMachinePowerConsumptions);
            Assert.NotEmpty(m.NonAirconNextRoomTemps);
            Assert.Equal(4, m.DirectionCoefs.Count);
            // Every glass structure must name an existing glass, and every layer of any other
            // structure must name an existing material.
            foreach (var s in m.Structures.Where(x => x.StructureKind == ComponentTypes.窓ガラス))
            {
                Assert.Contains(m.Glasses, g => g.ID == s.GlassID);
            }
            foreach (var s in m.Structures.Where(x => x.StructureKind != ComponentTypes.窓ガラス))
            {
                Assert.All(m.StructureMaterials.Where(x => x.WallID == s.ID), l => Assert.Contains(m.Materials, x => x.ID == l.MaterialID));
            }
            foreach (var kind in m.AluminumSashKinds)
            {
                // Every aluminium sash kind must have exactly two draft rows.
                Assert.Equal(2, m.AluminumSashDrafts.Count(x => x.AluminumSashID == kind.ID));
            }
        }

        [Fact]
        public void CeilingCorrectionIsTakenFromTheHighestRowNotAboveTheCeiling()
        {
            var m = load();
            var row4 = m.CeilingTempCorrectionCoefs.Single(x => x.CeilingHeight == 4.0m);
            // 4.5 m lies above the 4.0 m row, and the test expects that row's coefficients, not
            // those of a higher row.
            Assert.Equal(row4.KcHotWater, m.CeilingTempRevise_GetRate(CeilingTempReviseHeatType.温水暖房, 4.5m));
            Assert.Equal(row4.KcSteam, m.CeilingTempRevise_GetRate(CeilingTempReviseHeatType.蒸気暖房, 4.5m));
            // For a 2.7 m ceiling the expected rate is exactly 1.
            Assert.Equal(1m, m.CeilingTempRevise_GetRate(CeilingTempReviseHeatType.温水暖房, 2.7m));
        }
    }
}

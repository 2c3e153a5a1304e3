using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue;
using StructureDc = Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.StructureDc;
using Belnedex.CommonEntity;
using Xunit;
using static Belnedex.CommonEntity.Building;

namespace Brarerex.Tests.Calc
{
    /// <summary>
    /// Load calculation of rooms and zones, in the order BindManager.SetDocData runs it, on a new
    /// document that took the shipped master data (Tokyo: outdoor rows of condition 1, glass solar
    /// heat, apparent sun angles and the 26℃ ETD table of district 1).
    /// Tokyo outdoor DB 9/12/14/16時 = 31.6/33.9/34.4/33.9, winter 1.4 (night -0.6); H 79.6/82.8/83.3/82.5,
    /// winter 5.6. Indoor (master 標準): summer 26℃ H 52.7, winter 22℃ H 38.7.
    /// So the glass/winter Δt = 5.6/7.9/8.4/7.9 and 22 − 1.4 = 20.6.
    /// </summary>
    public class LoadCalcTests
    {
        internal static AlmMaster LoadMaster([CallerFilePath] string here = "")
        {
            return EntityBase.DeserializeJsonFile<AlmMaster>(MasterPath(here));
        }

        internal static string MasterPath([CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "BrarerexAL", "AlmConstantData.json");
        }

        private static StructureInfo structure(AlmMaster m, int id) => m.Structures.Single(x => x.ID == id);

        /// <summary>
        /// One office room (50 m², 2 rooms alike) in zone 1 with a south wall, a south glass with a
        /// light blind under an eave, a roof and a north glass without blind.
        /// </summary>
        private static AlmDocument document(Action<Room> setRoom = null)
        {
            var master = LoadMaster();
            var doc = new AlmDocument();
            doc.InitializeDocument();
            CopyAlmData.CopyConstToDoc(master, doc);

            // master structures: 1 = glass 6mm light blind (K 4.6/5.9, SC open 0.95 / closed 0.52),
            // 4 = glass 3mm no blind (K 6.0, SC 1.0), 11 = RC150 wall (ETD Ⅲ, K 2.6), 21 = roof (ETD Ⅴ, K 0.4)
            foreach (int id in new[] { 1, 4, 11, 21 }) doc.Structures.Add(structure(master, id));
            // eave with directly entered SG
            doc.WindowRoofs.Add(new WindowRoof { ID = 1, DirectInputSG = true, SGAt09 = 0.5m, SGAt12 = 0.6m, SGAt14 = 0.7m, SGAt16 = 0.8m });
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "1系統", RoomLoadTotalCategory = RoomLoadTotalType.All });

            var indoor = master.IndoorConditions.Single(x => x.ID == 1);
            // direction coefficients by direction code: 水平 1.2, N 1.1, S 1.0
            var coefs = Enumerable.Repeat("", 39).ToArray();
            coefs[(int)DirectionTypes.水平] = "1.2";
            coefs[(int)DirectionTypes.N] = "1.1";
            coefs[(int)DirectionTypes.S] = "1.0";
            var room = new Room
            {
                ID = 1, ViewOrder = 1, Number = "101", Name = "事務室", FloorName = "1F", ZoneID = 1, RoomCount = 2,
                Area = 50, Volume = 135, C_IsAirCondition = true, AirconCalcType = AirconCalcType.冷暖房負荷,
                IndoorConditionRoomID = 1,
                IndoorConditionSummerDB = indoor.SummerDB, IndoorConditionSummerRH = indoor.SummerRH, IndoorConditionSummerH = indoor.SummerH, IndoorConditionSummerX = indoor.SummerX,
                IndoorConditionWinterDB = indoor.WinterDB, IndoorConditionWinterRH = indoor.WinterRH, IndoorConditionWinterH = indoor.WinterH, IndoorConditionWinterX = indoor.WinterX,
                // LED louver 12 W/m², illumination 600 of 750 lx → 12 × 0.8 × 1.0 = 9.6 W/m² → 50 × 9.6 = 480 W
                LightingLoadRoomID = 1, LightingLoadPowerConsumption = 12, LightingLoadStandardIllumination = 750, LightingLoadCorrectedIllumination = 600, LightingLoadcorrectionCoef = 1.0m,
                // 0.15 人/m² → ceil(7.5) = 8 people; 62 W SH, 57 W LH each
                HumanLoadRoomID = 1, HumanLoadPeopleDensity = 0.15m, HumanLoadSH = 62, HumanLoadLH = 57,
                // office machines 15 W/m² × 50 × 0.8 = 600 W
                OtherLoadOAPowerConsumption = 15, OtherLoadOALoadRate = 0.8m,
                // 8 × 30 = 240 m³/h, design air in steps of 100 → 300 m³/h
                OutdoorAirPerPpeople = 30,
                SHLoadCorrectionCoefSummarMargin = 1.1m, SHLoadCorrectionCoefSummerFun = 1.0m, SHLoadCorrectionCoefSummarIntermittent = 1.2m,
                SHLoadCorrectionCoefWinterMargin = 1.1m, SHLoadCorrectionCoefWinterIntermittent = 1.0m,
                DirectionCoefCsv = string.Join(",", coefs),
                BlindAt9OpenCloseType = BlindOpenType.常に開く, BlindOtherAt9OpenCloseType = BlindOpenType.日射熱取得量により開閉, BlindSolarHeatValue = 150,
                MinusTypeSummer = LoadValueMinusType.そのまま計算, MinusTypeWinter = LoadValueMinusType.そのまま計算,
            };
            setRoom?.Invoke(room);
            doc.Rooms.Add(room);

            var parts = new[]
            {
                new RoomStructure { ID = 1, ViewOrder = 1, StructureID = 11, StructureType = ComponentTypes.外壁, Direction = DirectionTypes.S, Total = 20 },
                new RoomStructure { ID = 2, ViewOrder = 2, StructureID = 1, StructureType = ComponentTypes.窓ガラス, Direction = DirectionTypes.S, Total = 8, WindowRoofID = 1 },
                new RoomStructure { ID = 3, ViewOrder = 3, StructureID = 21, StructureType = ComponentTypes.屋根, Direction = DirectionTypes.水平, Total = 50 },
                new RoomStructure { ID = 4, ViewOrder = 4, StructureID = 4, StructureType = ComponentTypes.窓ガラス, Direction = DirectionTypes.N, Total = 4 },
            };
            foreach (var p in parts)
            {
                p.RoomID = 1;
                p.IsEnabled = true;
                p.Structure = doc.Structures.Single(x => x.ID == p.StructureID);
                doc.RoomStructures.Add(p);
                room.RoomStructures.Add(p);
            }
            return doc;
        }

        /// <summary>the calculation as BindManager.SetDocData runs it</summary>
        internal static AlmDocument calc(AlmDocument doc, AlmMaster master = null)
        {
            new RefreshValueClass(doc, master ?? LoadMaster()).RoomRefreshValue();
            new WindowRoofSGClass(doc).Calc();
            new LoadValuesAtRoomClass(doc, ETDRoomTempType.室温26).Calc();
            new LoadValuesAtZoneClass(doc).Calc();
            return doc;
        }

        private static decimal?[] summer(KeepDecimalValueByTime v) => new[] { v.At09, v.At12, v.At14, v.At16 };

        /// <summary>
        /// Puts in place of row <paramref name="id"/> a structure row entered as the room page enters one
        /// (direction, symbol, width, height); BindManager.SetDocData hands such rows to the calculation.
        /// </summary>
        private static StructureDc entered(AlmDocument doc, int id, decimal width, decimal height)
        {
            var old = doc.RoomStructures.Single(x => x.ID == id);
            var row = new StructureDc(old.RoomID) { ID = id, ViewOrder = old.ViewOrder, IsEnabled = true, Direction = old.Direction,
                StructureType = old.StructureType, StructureID = old.StructureID, WindowRoofID = old.WindowRoofID, Structure = old.Structure };
            row.Width = width;
            row.Height = height;
            doc.RoomStructures[doc.RoomStructures.IndexOf(old)] = row;
            var parts = doc.Rooms.Single().RoomStructures;
            parts[parts.IndexOf(old)] = row;
            return row;
        }

        [Fact]
        public void RoomAndZoneLoadsMatchTheHandCalculation()
        {
            var doc = document();
            // a parent zone above zone 1 sums its child
            doc.Zones.Add(new Zone { ID = 2, ViewOrder = 2, Name = "全体", RoomLoadTotalCategory = RoomLoadTotalType.All });
            doc.Zones[0].ParentID = 2;
            calc(doc);

            var room = doc.Rooms.Single();
            Assert.Equal(9.6m, room.LightingLoadPowerConsumptionPerSquareMeter);
            Assert.Equal(480m, room.LightingLoadPowerConsumptionPerRoom);
            Assert.Equal(8m, room.HumanLoadPeopleCount);
            Assert.Equal(300m, room.OutdoorAirDesign);

            var t = doc.RoomLoads.Single().LoadTotal;
            // structure load = round(K·A × Δt [× 1.2 intermittent at 9時 where the sun reaches the face]),
            // winter × direction coefficient. Summer Δt of walls/roof = ETD(26℃) + 26 − 26.
            // wall S: KA 2.6×20 = 52, ETD Ⅲ S 4.4/7.8/12.9/15.5 → 274.56, 405.6, 670.8, 806; winter 52×20.6×1.0
            // glass S: KA 4.6×8 = 36.8 (winter 5.9×8 = 47.2), Δt 5.6/7.9/8.4/7.9 → 247.296, 290.72, 309.12, 290.72; winter 47.2×20.6
            // roof 水平: KA 0.4×50 = 20, ETD Ⅴ 水平 9.7/9.8/11.4/16.0 → 232.8, 196, 228, 320; winter 20×20.6×1.2
            // glass N: KA 6.0×4 = 24, no sun at 9時 (no intermittent) → 134.4, 189.6, 201.6, 189.6; winter 24×20.6×1.1
            var expected = new[]
            {
                new decimal?[] { 275, 406, 671, 806, 1071 },
                new decimal?[] { 247, 291, 309, 291, 972 },
                new decimal?[] { 233, 196, 228, 320, 494 },
                new decimal?[] { 134, 190, 202, 190, 544 },
            };
            Assert.Equal(expected, t.StructureLoad.Select(x => summer(x.LoadValue.SummerSH).Concat(new[] { x.LoadValue.WinterSH }).ToArray()));

            // glass solar = A × round(IG' × SC), IG' = (IG − IGs) × SG + IGs below an eave (SG < 1).
            // S: IG 101/231/160/70, IGs (日影) 81/95/89/70, SG 0.5/0.6/0.7/0.8 → IG' 91, 176.6, 138.7, 70;
            // blind open at 9時 (0.95), then closed while IG > 150 (0.52): 86.45, 91.832, 72.124, 66.5 → ×8
            // N: no eave, no blind (SC 1.0): IG 81/95/89/70 × 4
            Assert.Equal(new decimal?[] { 688, 736, 576, 536 }, summer(t.GlassSurfaceLoad[0].LoadValue.SummerSH));
            Assert.Equal(new decimal?[] { 324, 380, 356, 280 }, summer(t.GlassSurfaceLoad[1].LoadValue.SummerSH));
            Assert.Null(t.GlassSurfaceLoad[0].LoadValue.WinterSH);

            // lighting 480; people 8 × 62 = 496 SH, 8 × 57 = 456 LH; office machines 600
            Assert.Equal(480m, t.LightingLoad.SummerSH.At14);
            Assert.Equal(496m, t.HumanLoad.SummerSH.At14);
            Assert.Equal(456m, t.HumanLoad.SummerLH.At14);
            Assert.Equal(600m, t.OtherLoad.LoadValue.SummerSH.At14);

            // indoor subtotal SH 9時: 889 + 1012 + 1576 = 3477; 12時: 1083 + 1116 + 1576; 14時: 1410 + 932 + 1576; 16時: 1607 + 816 + 1576
            Assert.Equal(new decimal?[] { 3477, 3775, 3918, 3999 }, summer(t.IndoorLoadSubtotal.SummerSH));
            Assert.Equal(3081m, t.IndoorLoadSubtotal.WinterSH);
            // indoor total: SH × (1.1 margin × 1.0 fan) , LH unscaled; winter SH × (1.1 × 1.0)
            Assert.Equal(new decimal?[] { 3824.7m, 4152.5m, 4309.8m, 4398.9m }, summer(t.IndoorLoadTotal.SummerSH));
            Assert.Equal(new decimal?[] { 4280.7m, 4608.5m, 4765.8m, 4854.9m }, summer(t.IndoorLoadTotal.SummerTH));
            Assert.Equal(3389.1m, t.IndoorLoadTotal.WinterTH);

            // outdoor air 300 m³/h: TH = round(300 × (ho − hi) / 3), SH = ceil(TH × Δt / (ho − hi))
            // 9時: 300×26.9/3 = 2690, 2690×5.6/26.9 = 560; 14時: 300×30.6/3 = 3060, 3060×8.4/30.6 = 840;
            // winter: 300 × (38.7 − 5.6) / 3 = 3310
            Assert.Equal(new decimal?[] { 2690, 3010, 3060, 2980 }, summer(t.OutdoorAirLoad.SummerTH));
            Assert.Equal(new decimal?[] { 560, 790, 840, 790 }, summer(t.OutdoorAirLoad.SummerSH));
            Assert.Equal(3310m, t.OutdoorAirLoad.WinterTH);

            Assert.Equal(new decimal?[] { 6970.7m, 7618.5m, 7825.8m, 7834.9m }, summer(t.LoadTotal.SummerTH));
            Assert.Equal(6699.1m, t.LoadTotal.WinterTH);
            Assert.Equal(16, t.LoadTotal.PeakTime);

            // zone 1: two rooms alike; zone 2 (parent) sums zone 1
            foreach (var z in doc.ZoneLoads)
            {
                Assert.Equal(2, z.LoadTotal.RoomCount);
                Assert.Equal(100m, z.LoadTotal.FloorArea);
                Assert.Equal(16m, z.LoadTotal.PeopleCount);
                Assert.Equal(600m, z.LoadTotal.OutdoorAirVolume);
                Assert.Equal(new decimal?[] { 13941.4m, 15237.0m, 15651.6m, 15669.8m }, summer(z.LoadTotal.Total.SummerTH));
                Assert.Equal(13398.2m, z.LoadTotal.Total.WinterTH);
            }
            Assert.Equal(new[] { 1, 2 }, doc.ZoneLoads.Select(x => x.ID));
        }

        /// <summary>
        /// Recalculating one zone recalculates its parents too, each from the fresh result of its
        /// child: zone 1 (now 3 rooms) under zone 2 under zone 3, one result each.
        /// </summary>
        [Fact]
        public void RecalculatingOneZoneRetotalsItsParentsFromTheNewResult()
        {
            var doc = document();
            doc.Zones.Add(new Zone { ID = 2, ViewOrder = 2, Name = "2系統", ParentID = 3, RoomLoadTotalCategory = RoomLoadTotalType.All });
            doc.Zones.Add(new Zone { ID = 3, ViewOrder = 3, Name = "全体", RoomLoadTotalCategory = RoomLoadTotalType.All });
            doc.Zones[0].ParentID = 2;
            calc(doc);

            doc.Rooms.Single().RoomCount = 3;
            new LoadValuesAtRoomClass(doc, ETDRoomTempType.室温26).Calc();
            new LoadValuesAtZoneClass(doc).Calc(1);

            Assert.Equal(new[] { 1, 2, 3 }, doc.ZoneLoads.Select(x => x.ID).OrderBy(x => x));
            // 3 × 6699.1
            Assert.All(doc.ZoneLoads, z => Assert.Equal(20097.3m, z.LoadTotal.Total.WinterTH));
        }

        /// <summary>
        /// A partition (RC150 間仕切壁, K 2.3, 10 m²) next to a non-air-conditioned room takes Δt from
        /// the room's formula; a number typed without its leading zero counts as the same number.
        /// </summary>
        [Fact]
        public void NonAirconNeighbourFormulaGivesThePartitionItsTemperatureDifference()
        {
            var doc = document();
            doc.NonAirconNextRoomTemps.Add(new NonAirconNextRoomTemperature { ID = 9, ViewOrder = 9, Name = "倉庫", SummerExpression = "(to-ti)*.4", WinterExpression = "(ti-to)*.4" });
            doc.Structures.Add(structure(LoadMaster(), 42));
            var room = doc.Rooms.Single();
            var wall = new RoomStructure { ID = 5, ViewOrder = 5, RoomID = 1, IsEnabled = true, StructureID = 42, StructureType = ComponentTypes.内壁, Direction = DirectionTypes.S, Total = 10, NonAirconNextRoomID = 9 };
            wall.Structure = doc.Structures.Single(x => x.ID == 42);
            doc.RoomStructures.Add(wall);
            room.RoomStructures.Add(wall);
            calc(doc);

            var load = doc.RoomLoads.Single().LoadTotal.StructureLoad.Last().LoadValue;
            // KA 2.3 × 10 = 23; Δt 14時 (34.4 − 26) × 0.4 = 3.36 → 3.4; winter (22 − 1.4) × 0.4 = 8.24 → 8.2
            Assert.Equal(78m, load.SummerSH.At14);
            Assert.Equal(189m, load.WinterSH);
        }

        /// <summary>
        /// Areas entered on the room page: width × height is the area, the area less the deducted glass
        /// area is the total that the load is computed from.
        /// </summary>
        [Fact]
        public void StructureAreasEnteredOnTheRoomPageReachTheLoad()
        {
            var doc = document();
            // S wall 4 × 7 less the S window's 8 m² = 20, S glass 2 × 4 = 8: the rows of the hand calculation
            var wall = entered(doc, 1, 4, 7);
            wall.GlassArea = 8;
            var glass = entered(doc, 2, 2, 4);
            Assert.Equal(new decimal?[] { 28, 20, 8, 8 }, new[] { wall.Area, wall.Total, glass.Area, glass.Total });
            calc(doc);
            Assert.Equal(new decimal?[] { 275, 406, 671, 806 }, summer(doc.RoomLoads.Single().LoadTotal.StructureLoad[0].LoadValue.SummerSH));
            Assert.Equal(new decimal?[] { 247, 291, 309, 291 }, summer(doc.RoomLoads.Single().LoadTotal.StructureLoad[1].LoadValue.SummerSH));

            // the glass area changed to 16: KA 4.6 × 16 = 73.6 → 494.592, 581.44, 618.24, 581.44; the solar load doubles
            glass.Area = 16;
            Assert.Equal(16m, glass.Total);
            calc(doc);
            var t = doc.RoomLoads.Single().LoadTotal;
            Assert.Equal(new decimal?[] { 495, 581, 618, 581 }, summer(t.StructureLoad[1].LoadValue.SummerSH));
            Assert.Equal(new decimal?[] { 1376, 1472, 1152, 1072 }, summer(t.GlassSurfaceLoad[0].LoadValue.SummerSH));
        }

        /// <summary>South glass at 12時 (IG 231 above the 150 threshold, IGs 95), 8 m².</summary>
        [Theory]
        // eave SG 0.6: IG' = 136 × 0.6 + 95 = 176.6; open 0.95 → 167.77 → 168 × 8
        [InlineData(1, BlindOpenType.常に開く, 1344)]
        // closed 0.52 → 91.832 → 92 × 8
        [InlineData(1, BlindOpenType.常に閉じる, 736)]
        // no eave: IG 231, closed by the threshold: 231 × 0.52 = 120.12 → 120 × 8
        [InlineData(0, BlindOpenType.日射熱取得量により開閉, 960)]
        public void GlassSolarLoadFollowsEaveAndBlind(int windowRoofID, BlindOpenType blind, int expected)
        {
            var doc = document(r => r.BlindOtherAt9OpenCloseType = blind);
            doc.RoomStructures.Single(x => x.ID == 2).WindowRoofID = windowRoofID;
            calc(doc);

            Assert.Equal(expected, doc.RoomLoads.Single().LoadTotal.GlassSurfaceLoad[0].LoadValue.SummerSH.At12);
        }

        /// <summary>
        /// Winter with the internal loads credited at their rates: lighting −50% of 480, people −50%
        /// of 496/456, machines −50% of 600. A negative latent subtotal is kept or set to zero by the
        /// room's minus-load rule.
        /// </summary>
        [Theory]
        [InlineData(LoadValueMinusType.そのまま計算, -228)]
        [InlineData(LoadValueMinusType.ゼロにする, 0)]
        public void WinterInternalLoadsAreCreditedAtTheirRates(LoadValueMinusType minus, int expectedLH)
        {
            var doc = calc(document(r =>
            {
                r.WinterInnerIsCalc = true;
                r.WinterInnerLightingLoadRate = 50;
                r.WinterInnerHumanLoadRate = 50;
                r.WinterInnerOtherLoadAppliance = 50;
                r.MinusTypeWinter = minus;
            }));

            var t = doc.RoomLoads.Single().LoadTotal;
            Assert.Equal(-240m, t.LightingLoad.WinterSH);
            Assert.Equal(-248m, t.HumanLoad.WinterSH);
            Assert.Equal(-228m, t.HumanLoad.WinterLH);
            Assert.Equal(-300m, t.OtherLoad.LoadValue.WinterSH);
            // 3081 − 240 − 248 − 300 = 2293
            Assert.Equal(2293m, t.IndoorLoadSubtotal.WinterSH);
            Assert.Equal(expectedLH, t.IndoorLoadSubtotal.WinterLH);
            // 2293 × 1.1 = 2522.3
            Assert.Equal(2522.3m + expectedLH, t.IndoorLoadTotal.WinterTH);
        }

        /// <summary>
        /// All-day air conditioning takes the night outdoor row in winter (−0.6℃, H 4.3) and no
        /// direction coefficient: Δt = 22.6.
        /// </summary>
        [Fact]
        public void AllDayAirConditioningUsesTheNightRowWithoutDirectionCoefficients()
        {
            var doc = calc(document(r => r.AllTimeAirconIsCalc = true));

            var t = doc.RoomLoads.Single().LoadTotal;
            // 52 × 22.6 = 1175.2, 47.2 × 22.6 = 1066.72, 20 × 22.6 = 452, 24 × 22.6 = 542.4
            Assert.Equal(new decimal?[] { 1175, 1067, 452, 542 }, t.StructureLoad.Select(x => x.LoadValue.WinterSH));
            // 300 × (38.7 − 4.3) / 3
            Assert.Equal(3440m, t.OutdoorAirLoad.WinterTH);
            // summer is unchanged
            Assert.Equal(806m, t.StructureLoad[0].LoadValue.SummerSH.At16);
        }

        [Fact]
        public void CoolingOnlyRoomHasNoWinterLoad()
        {
            var doc = calc(document(r => r.AirconCalcType = AirconCalcType.冷房負荷のみ));

            var t = doc.RoomLoads.Single().LoadTotal;
            Assert.All(t.StructureLoad, x => Assert.Null(x.LoadValue.WinterSH));
            Assert.Null(t.OutdoorAirLoad.WinterTH);
            // only the (empty) sash draft load writes winter values: 0
            Assert.Equal(0m, t.LoadTotal.WinterTH.GetValueOrDefault());
            Assert.Equal(7825.8m, t.LoadTotal.SummerTH.At14);
            Assert.Equal(0m, doc.ZoneLoads.Single().LoadTotal.Total.WinterTH.GetValueOrDefault());
            Assert.Equal(15651.6m, doc.ZoneLoads.Single().LoadTotal.Total.SummerTH.At14);
        }

        /// <summary>
        /// Window draft: a sash counts in the season whose most frequent wind (Tokyo: summer S, winter
        /// NNW) lies within four points of its face; air = area × m³/h·m²; SH = 1.2 × Δt × Q / 3.6,
        /// LH = 2500 × 1.2 × Δx × Q / 3.6.
        /// </summary>
        [Fact]
        public void WindowDraftCountsTheSashesFacingTheMostFrequentWind()
        {
            var doc = document(r => r.DraftLoadSashCalcCategory = SashDraftCalcType.計算する);
            foreach (var glass in doc.RoomStructures.Where(x => x.StructureType == ComponentTypes.窓ガラス))
            {
                // S: 8 m² × 2.5, N: 4 m² × 5 → 20 m³/h each
                glass.SummerAirVolumePerArea = glass.WinterAirVolumePerArea = 20m / glass.Total;
            }
            calc(doc);

            var s = doc.RoomStructures.Single(x => x.ID == 2);
            var n = doc.RoomStructures.Single(x => x.ID == 4);
            Assert.Equal(new[] { true, false }, new[] { s.SummerCalcCategory, s.WinterCalcCategory });
            Assert.Equal(new[] { false, true }, new[] { n.SummerCalcCategory, n.WinterCalcCategory });
            Assert.Equal(20m, s.SummerAirVolume);

            var t = doc.RoomLoads.Single().LoadTotal;
            var draft = t.DraftLoadSash.Single(x => x.LoadTotalCategory == LoadTotalType.合計).LoadValue;
            // summer, S sash: 9時 Δt 5.6, Δx 0.0187 − 0.0104 → 37.33, 138.33; 14時 Δt 8.4, Δx 0.019 − 0.0104 → 56, 143.33
            Assert.Equal(new decimal?[] { 37, 56 }, new[] { draft.SummerSH.At09, draft.SummerSH.At14 });
            Assert.Equal(new decimal?[] { 138, 143 }, new[] { draft.SummerLH.At09, draft.SummerLH.At14 });
            // winter, N sash: Δt 20.6 → 137.33; Δx 0.0065 − 0.0017 → 80
            Assert.Equal(137m, draft.WinterSH);
            Assert.Equal(80m, draft.WinterLH);
            // the draft is part of the indoor subtotal: 3918 + 56, 456 + 143; winter 3081 + 137
            Assert.Equal(3974m, t.IndoorLoadSubtotal.SummerSH.At14);
            Assert.Equal(599m, t.IndoorLoadSubtotal.SummerLH.At14);
            Assert.Equal(3218m, t.IndoorLoadSubtotal.WinterSH);
            // each window's draft row names its own structure: S glass 1, N glass 4
            Assert.Equal(new[] { 1, 4 }, t.DraftLoadRoomStructure.Select(x => x.StructureID));
        }
    }
}

using System;
using System.IO;
using System.Linq;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using Xunit;

namespace Brarerex.Tests.Calc
{
    /// <summary>
    /// A new document (File > New): BindManager.TryLoad("") on the shipped master file, which copies
    /// the master into the document (CopyAlmData.CopyConstToDoc) before it builds the page data.
    /// DocumentManager keeps the file paths in static state; tests that set them must not run
    /// alongside each other.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class NewDocumentTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "newdoc-" + Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact]
        public void NewDocumentHoldsTheFirstMasterDistrictAndTheMasterLists()
        {
            // a copy of the shipped master file: DocumentManagerTests writes and deletes whatever
            // DocumentManager.MasterFilePath points at
            Directory.CreateDirectory(dir);
            string master = Path.Combine(dir, "AlmConstantData.json");
            File.Copy(LoadCalcTests.MasterPath(), master);
            DocumentManager.SetFilePaths(master, Path.Combine(dir, "AlmVariableData.json"), Path.Combine(dir, "AlmSettings.json"));
            // as App() sets it at start (the page data's icons are found under it)
            Belnedex.Brarerex.AcLoad7.Common.Constant.AppUri = new Uri(AppDomain.CurrentDomain.BaseDirectory);
            var dm = new Belnedex.Brarerex.AcLoad7.Presentation.Content.BindManager("");
            Assert.True(dm.TryLoad(""));
            Assert.Null(dm.FilePath);
            AlmMaster m = dm.MasterData;
            AlmDocument doc = dm.DocData;
            Assert.Equal(2, m.DesignDistricts.Count);
            Assert.True(doc.IsExistProgramVersion());
            Assert.Equal(1, doc.DesignDistrict.ID);
            Assert.Equal("建物集計", doc.Zones[0].Name);

            // district tables: those of the first master district (東京, ID 1)
            Assert.Equal("東京", doc.OutdoorCondition.Name);
            Assert.Equal(34.4m, doc.OutdoorCondition.SummerDBAt14);
            Assert.Equal(6, doc.OutdoorConditionsByTime.Count);
            Assert.All(doc.OutdoorConditionsByTime, x => Assert.Equal(1, x.ID));
            Assert.Equal(-0.6m, doc.ReadOutdoorConditionByTime(SeasonType.冬期, 0, true).DB);
            Assert.Equal(1, doc.GlassSurfaceSolarHeatDistrict.ID);
            Assert.Equal(18, doc.GlassSurfaceSolarHeats.Count);
            Assert.Equal(231m, doc.GetGlassIG(SeasonType.夏期, Belnedex.CommonEntity.Building.DirectionTypes.S, 1));
            Assert.Equal(2, doc.SunAngles.Count);
            Assert.Equal(36, doc.ApparentSunAngles.Count);
            // only the 26℃ rows of the ETD table
            Assert.Equal(108, doc.Etds.Count);
            Assert.All(doc.Etds, x => Assert.Equal(ETDRoomTempType.室温26, x.RoomTemp));
            Assert.Equal(12.9m, doc.GetETDValue(SeasonType.夏期, ETDWallType.Ⅲ, Belnedex.CommonEntity.Building.DirectionTypes.S, 2));
            // the ground temperature is master row 1 (東京), not row 0
            Assert.Equal("東京", doc.UndergroundTemp.Name);

            // master lists lead the document lists, read-only; save strips them again
            Assert.Equal(m.IndoorConditions.Select(x => x.Name), doc.IndoorConditions.Select(x => x.Name));
            Assert.All(doc.IndoorConditions, x => Assert.True(x.IsReadOnly));
            Assert.Equal(m.HumanCalorificValues.Count, doc.HumanCalorificValues.Count);
            Assert.Equal(m.Glasses.Count + m.GlassesArepo.Count, doc.Glasses.Count);
            Assert.Equal(m.GlassesArepo.Last().ID, doc.Glasses.Last().ID);
            Assert.Equal(m.Materials.Count + m.MaterialsArepo.Count, doc.Materials.Count);
        }
    }
}

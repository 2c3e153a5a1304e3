/*
 * Builds a new document's page data from a copy of the master file in a temporary folder. The test
 * then replays the district selection and the document write by hand, and checks what reaches the
 * AlmDocument. newDocument must run first, since it points DocumentManager at the copied files
 * before BindManager loads. select changes DistrictData, and document reads that same DistrictData
 * and the design condition property back out. The master data is the reference for every expected
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData;
using Brarerex.Tests.Calc;
using Xunit;
using static Belnedex.CommonEntity.Building;
using DesignDistrict = Belnedex.Brarerex.AcLoad7.Model.Entity.DesignDistrict;

namespace Brarerex.Tests.Pages
{
    /// <summary>
    /// The design condition page (設計条件): the 設計用地区 combo box and the 外気量の丸め radio
    /// buttons, on the page data of a new document (BindManager.TryLoad("") → SetPageData). The
    /// page's controls and BindManager.SetDocData are WPF (SetDocData first asks the window manager
    /// which page is shown), so select() takes the steps of DesignDistrict's selection handler and
    /// document() those of SetDocData on the program's page data classes.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class DesignConditionPageTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder name, and Dispose deletes the folder with its contents
        /// after the test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "designcondition-" + Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        private BindManager newDocument()
        {
            Directory.CreateDirectory(dir);
            string master = Path.Combine(dir, "AlmConstantData.json");
            // The test works on a copy of the master file inside its own folder, not on the file
            // at LoadCalcTests.MasterPath().
            File.Copy(LoadCalcTests.MasterPath(), master);
            // SetFilePaths is a static call, so tests that set it share the "DocumentManager file
            // paths" collection and don't run at the same time. The variable data and settings
            // files are placed in the same temporary folder.
            DocumentManager.SetFilePaths(master, Path.Combine(dir, "AlmVariableData.json"), Path.Combine(dir, "AlmSettings.json"));
            Belnedex.Brarerex.AcLoad7.Common.Constant.AppUri = new Uri(AppDomain.CurrentDomain.BaseDirectory);
            var bm = new BindManager("");
            // The test stops here if the empty-path load of a new document fails.
            Assert.True(bm.TryLoad(""));
            return bm;
        }

        /// <summary>DesignDistrict.cmbCombinationDistrict_SelectionChanged for the district the combo box set.</summary>
        private static void select(DistrictData dd, DesignDistrict district)
        {
            dd.DesignDistrictBindData.DesignDistrictSelectedItem = district;
            dd.DesignDistrict = district.CopyInstance<DesignDistrict>();
            dd.OutdoorConditionBindData.OutdoorConditionSelectedItem = dd.OutdoorConditionBindData.OutdoorConditionItemsSource.Single(x => x.ID == district.OutdoorConditionID).CopyInstance<OutdoorCondition>();
            // The counter pairs the n-th matching master row with the n-th row of the items
            // source. This relies on both lists having the same rows in the same order.
            int i = 0;
            dd.OutdoorConditionDc.OutdoorConditionList.FindAll(x => x.ID == district.OutdoorConditionID).ForEach(x => x.OverrideDifferentValueProperty(dd.OutdoorConditionDc.OutdoorConditionItemsSource[i++]));
            dd.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource = dd.OutdoorConditionDc.GetOutdoorConditionByTimeDc(
                dd.OutdoorConditionDc.OutdoorConditionByTimeList.FindAll(x => x.ID == district.OutdoorConditionID).CopyInstance<List<OutdoorConditionByTime>>());
            // The counter is reset before each grid, because the lambdas share it and it has to
            // start again at the first row.
            i = 0;
            dd.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource.FindAll(x => x.DistrictID == district.GlassSurfaceSolarHeatDistrictID)
                .ForEach(x => x.OverrideDifferentValueProperty(dd.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource[i++]));
            i = 0;
            // ETD rows are matched on the district and also on the room temperature selected in
            // the ETD bind data.
            dd.ETDDc.EtdItemsSource.FindAll(x => x.DistrictID == district.EtdDistrictID && x.RoomTemp == dd.EtdDistrictBindData.SelectedRoomTemp.Value)
                .ForEach(x => x.OverrideDifferentValueProperty(dd.ETDDc.EtdDcItemsSource[i++]));
        }

        /// <summary>BindManager.SetDocData: the design condition and district parts of the document.</summary>
        private static AlmDocument document(PageDataContextContainer pageData)
        {
            var dd = pageData.DistrictData;
            var doc = new AlmDocument();
            doc.BuildingInfo = pageData.DesignCondition.Property.CopyInstance<Property>(false);
            doc.DesignDistrict = dd.DesignDistrict.CopyInstance<DesignDistrict>(false);
            // The first row of the items source is used as the template, and its ID and Name are
            // then replaced with those of the selected outdoor condition.
            doc.OutdoorCondition = dd.OutdoorConditionDc.OutdoorConditionItemsSource.FirstOrDefault().CopyInstance<OutdoorCondition>(false);
            doc.OutdoorCondition.ID = dd.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID;
            doc.OutdoorCondition.Name = dd.OutdoorConditionBindData.OutdoorConditionSelectedItem.Name;
            // The hourly grid rows are turned back into hourly conditions under the chosen
            // district's OutdoorConditionID.
            doc.OutdoorConditionsByTime = dd.OutdoorConditionDc.setOutdoorConditionByTime(dd.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource, dd.DesignDistrict.OutdoorConditionID);
            doc.GlassSurfaceSolarHeats = dd.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource.CopyInstance<List<GlassSurfaceSolarHeat>>(false);
            doc.Etds = dd.ETDDc.EtdDcItemsSource.CopyInstance<List<Etd>>(false);
            return doc;
        }

        [Fact]
        public void TheChosenDistrictAndOutdoorAirRoundingReachTheDocument()
        {
            BindManager bm = newDocument();
            AlmMaster m = bm.MasterData;
            DistrictData dd = bm.PageData.DistrictData;
            // Single requires exactly one district named 大阪 in the master data.
            DesignDistrict osaka = dd.DesignDistrictBindData.DesignDistrictItemsSource.Single(x => x.CombinationDistrictName == "大阪");

            select(dd, osaka);
            // the 50 m³/h radio button: OutdoorAirRoundTypeIsCheckedConverter.ConvertBack(true, "50")
            bm.PageData.DesignCondition.Property.DesignOutdoorAir = 50m;
            // The document is built only after both the district selection and the rounding value
            // are set, so it carries both.
            AlmDocument doc = document(bm.PageData);

            Assert.Equal(50m, doc.BuildingInfo.DesignOutdoorAir);
            Assert.Equal(osaka.ID, doc.DesignDistrict.ID);
            OutdoorCondition oc = m.OutdoorConditions.Single(x => x.ID == osaka.OutdoorConditionID);
            Assert.Equal("大阪", doc.OutdoorCondition.Name);
            Assert.Equal(oc.SummerDBAt14, doc.OutdoorCondition.SummerDBAt14);
            Assert.Equal(oc.WinterDBMaxOfDay, doc.OutdoorCondition.WinterDBMaxOfDay);
            // the hourly grid (5 rows × 6 times) written back as the district's hourly conditions
            foreach (OutdoorConditionByTime t in m.OutdoorConditionsByTime.FindAll(x => x.ID == osaka.OutdoorConditionID))
            {
                // Every master hourly row for the district must be readable from the document by
                // its season and time index.
                OutdoorConditionByTime d = doc.ReadOutdoorConditionByTime(t.Season, t.TimeIndex);
                Assert.Equal(osaka.OutdoorConditionID, d.ID);
                Assert.Equal(new[] { t.DB, t.X, t.RH, t.H, t.WB }, new[] { d.DB, d.X, d.RH, d.H, d.WB });
            }
            // the glass and ETD grids: each row's values under its own row header
            Assert.All(dd.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource, x => Assert.Equal(x.HeddDirection, x.Direction.ToString()));
            // The expected value is the master row's Value(3) for summer and the west direction,
            // compared with the document at the same index.
            Assert.Equal(m.GlassSurfaceSolarHeats.Single(x => x.DistrictID == osaka.GlassSurfaceSolarHeatDistrictID && x.Season == SeasonType.夏期 && x.Direction == DirectionTypes.W).Value(3),
                doc.GetGlassIG(SeasonType.夏期, DirectionTypes.W, 3));
            Assert.All(dd.ETDDc.EtdDcItemsSource.Where(x => x.DistrictID == osaka.EtdDistrictID), x => Assert.Equal(x.HeddDirection, x.Direction.ToString()));
            // the ETD grid holds whole degrees (EtdDc)
            decimal? etd = m.Etds.Single(x => x.DistrictID == osaka.EtdDistrictID && x.RoomTemp == ETDRoomTempType.室温26 && x.WallType == ETDWallType.Ⅲ && x.Direction == DirectionTypes.S).Value(2);
            // The expected ETD goes through the same ValidateDecimal call with 0, 99 and 0 that
            // the grid applies, not the raw master value.
            Assert.Equal(PresentationUtility.ValidateDecimal(etd, 0, 99, 0), doc.GetETDValue(SeasonType.夏期, ETDWallType.Ⅲ, DirectionTypes.S, 2));

            // a cleared winter cell of the hourly grid clears the district's winter value, as an hourly cell does
            dd.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource.Single(x => x.Row == OutdoorConditionByTimeDc.RowType.乾球温度).SeasonWintear = null;
            // A new document is built from the same page data, so the change to the 乾球温度 row's
            // winter cell is the only thing that differs.
            Assert.Null(document(bm.PageData).OutdoorCondition.WinterDBMaxOfDay);
        }
    }
}

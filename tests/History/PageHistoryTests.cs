using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData;
using Belnedex.CommonEntity;
using Xunit;
using DesignDistrict = Belnedex.Brarerex.AcLoad7.Model.Entity.DesignDistrict;
using DesignConditionData = Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition.DesignCondition;

namespace Brarerex.Tests.History
{
    /// <summary>
    /// Undo of a page (ApplicationCommands.Undo → AppWindowManager.UndoPageHistory). When a page is
    /// entered, AppWindowManager.CreatePageHistory keeps a JSON snapshot of each BM.PageData path the
    /// page registered in its HistoryDataContextContainer (HistoryDataSettings(path,
    /// useJavaScriptSerializer)); UndoPageHistory reads each snapshot back as the type of the value
    /// now at that path and sets it there. AppWindowManager is a WPF window manager (routed events,
    /// dispatcher, status bar), so snapshot() and restore() take its steps on the program's page data.
    /// </summary>
    public class PageHistoryTests
    {
        /// <summary>the paths DesignConditionPage registers</summary>
        private static readonly (string Path, bool UseJavaScriptSerializer)[] designConditionPage =
        {
            ("DesignCondition.Property", true),
            ("DistrictData", true),
        };

        private static AlmMaster master([CallerFilePath] string here = "")
        {
            return EntityBase.DeserializeJsonFile<AlmMaster>(Path.Combine(Path.GetDirectoryName(here), "..", "..", "BrarerexAL", "AlmConstantData.json"));
        }

        /// <summary>CreatePageHistory: each registered path of the page data as JSON.</summary>
        private static Dictionary<string, string> snapshot(PageDataContextContainer pageData, (string Path, bool UseJavaScriptSerializer)[] settings)
        {
            var jss = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            var container = new Dictionary<string, string>();
            foreach (var hds in settings)
            {
                var val = pageData.GetHierarchicalPropertyValue(hds.Path);
                container[hds.Path] = hds.UseJavaScriptSerializer ? jss.Serialize(val) : ReflectionUtility.ObjectToJson(val);
            }
            return container;
        }

        /// <summary>UndoPageHistory: each snapshot read as the type now at its path and set there.</summary>
        private static void restore(PageDataContextContainer pageData, (string Path, bool UseJavaScriptSerializer)[] settings, Dictionary<string, string> container)
        {
            var jss = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            foreach (var hds in settings)
            {
                var val = pageData.GetHierarchicalPropertyValue(hds.Path);
                var res = hds.UseJavaScriptSerializer ? jss.Deserialize(container[hds.Path], val.GetType()) : ReflectionUtility.JsonToObject(container[hds.Path], val.GetType());
                pageData.SetHierarchicalPropertyValue(hds.Path, res);
            }
        }

        /// <summary>
        /// The design condition page data of a new document set to the first master district (東京),
        /// as BindManager.SetPageData builds it.
        /// </summary>
        private static PageDataContextContainer designConditionPageData(AlmMaster m)
        {
            var doc = new AlmDocument();
            doc.InitializeDocument();
            doc.DesignDistrict = m.DesignDistricts[0];
            doc.BuildingInfo.Subject = "新庁舎";
            doc.BuildingInfo.Location = "東京都";
            var pageData = new PageDataContextContainer();
            pageData.DesignCondition = new DesignConditionData();
            pageData.DesignCondition.Property = doc.BuildingInfo.CopyInstance<PropertyDc>();
            pageData.DistrictData = new DistrictData(new AlmUserMaster());
            pageData.DistrictData.DesignDistrict = doc.DesignDistrict.CopyInstance<DesignDistrict>();
            return pageData;
        }

        [Fact]
        public void EditsOfTheDesignConditionPageAreUndoneToTheStateItWasEnteredIn()
        {
            AlmMaster m = master();
            PageDataContextContainer pageData = designConditionPageData(m);
            Assert.Equal("東京", pageData.DistrictData.DesignDistrict.CombinationDistrictName);
            var history = snapshot(pageData, designConditionPage);

            PropertyDc edited = pageData.DesignCondition.Property;
            edited.Subject = "別館";
            edited.Location = "大阪府";
            pageData.DistrictData.DesignDistrict = m.DesignDistricts[1].CopyInstance<DesignDistrict>();
            restore(pageData, designConditionPage, history);

            // a new object of the page's own type takes the edited one's place
            PropertyDc restored = Assert.IsType<PropertyDc>(pageData.DesignCondition.Property);
            Assert.NotSame(edited, restored);
            Assert.Equal("新庁舎", restored.Subject);
            Assert.Equal("東京都", restored.Location);
            Assert.Equal(100, restored.DesignOutdoorAir);
            Assert.Equal(m.DesignDistricts[0].ID, pageData.DistrictData.DesignDistrict.ID);
            Assert.Equal("東京", pageData.DistrictData.DesignDistrict.CombinationDistrictName);
            Assert.Equal(m.DesignDistricts[0].OutdoorConditionID, pageData.DistrictData.DesignDistrict.OutdoorConditionID);
        }

        [Fact]
        public void ASnapshotStaysAndUndoesLaterEditsAgain()
        {
            PageDataContextContainer pageData = designConditionPageData(master());
            var history = snapshot(pageData, designConditionPage);

            pageData.DesignCondition.Property.Subject = "別館";
            restore(pageData, designConditionPage, history);
            pageData.DesignCondition.Property.Subject = "第二別館";
            restore(pageData, designConditionPage, history);

            Assert.Equal("新庁舎", pageData.DesignCondition.Property.Subject);
        }
    }
}

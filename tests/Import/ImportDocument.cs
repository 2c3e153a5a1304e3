using System;
using System.IO;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Brarerex.Tests.Calc;
using Xunit;

namespace Brarerex.Tests.Import
{
    /// <summary>
    /// The program as the import commands find it: the start-up paths App sets, and the main
    /// BindManager ("") with a document opened from a saved .issal7 (BindManager.TryLoad, which
    /// also builds the page data).
    /// </summary>
    internal static class ImportDocument
    {
        /// <summary>
        /// The user data folder, one for the run: UserSettingDataLogic takes its settings file paths
        /// from Constant.AppUserDataPath once, as the program does after App has set it.
        /// </summary>
        private static readonly string userDir = Path.Combine(Path.GetTempPath(), "import-user-" + Path.GetRandomFileName());

        static ImportDocument()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(userDir)) Directory.Delete(userDir, true); };
        }

        /// <summary>a document of the master's first district (東京) with the two first zones</summary>
        internal static AlmDocument New()
        {
            var doc = new AlmDocument();
            doc.InitializeDocument();
            CopyAlmData.CopyConstToDoc(LoadCalcTests.LoadMaster(), doc);
            doc.InitializeZones();
            return doc;
        }

        internal static BindManager Open(string dir, Action<AlmDocument> change = null)
        {
            Directory.CreateDirectory(dir);
            Constant.AppUri = new Uri(AppDomain.CurrentDomain.BaseDirectory);
            Constant.AppUserDataPath = userDir;
            if (File.Exists(Path.Combine(userDir, Constant.UserMasterFileName))) File.Delete(Path.Combine(userDir, Constant.UserMasterFileName));
            DocumentManager.SetFilePaths(LoadCalcTests.MasterPath(), Path.Combine(Constant.AppUserDataPath, Constant.UserMasterFileName), Path.Combine(Constant.AppUserDataPath, Constant.SettingsFileName));
            var doc = New();
            change?.Invoke(doc);
            string path = Path.Combine(dir, "open.issal7");
            doc.SaveFileForApp(path);
            var bm = new BindManager("");
            Assert.True(bm.TryLoad(path));
            return bm;
        }
    }
}

/*
 * Builds user-settings archives the way the export does, extracts them and runs the import's
 * private CheckImportFile on the extracted folder through reflection. The constructor opens a
 * document in a temporary folder, which gives the tests bm.UserData and SaveUserData. Each test
 * saves the user data first, because export copies the saved file from disk. export packs the
 * version file first and then the user data file when it exists; accepted reports whether the
 * import would go on.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.UserSetting;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.CommonEntity;
using Xunit;
using static Belnedex.Brarerex.AcLoad7.Model.Logic.IO.UserSetting.UserSettingDataLogic;

namespace Brarerex.Tests.Import
{
    /// <summary>
    /// User settings export and import (.issaluser). UserSettingDataExport and UserSettingDataImport
    /// open file dialogs and the import window (WPF), so the steps between them are run here: the
    /// archive export writes (the version file UserSettingDataVersion saves, then each settings file
    /// the program keeps, under its file name) and import's acceptance check (CheckImportFile).
    /// Import then reads the user data with JavaScriptSerializer, which under Mono cannot fill the
    /// preset list (an ObservableCollection), so that read is not run here.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class UserSettingDataTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "userset-" + Path.GetRandomFileName());
        private readonly BindManager bm;

        public UserSettingDataTests()
        {
            bm = ImportDocument.Open(dir);
        }

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>the archive UserSettingDataExport writes, with the given version file</summary>
        private string export(UserSettingDataVersion version, bool withUserData = true)
        {
            // The version file gets a random temporary name; only its entry name inside the
            // archive matters.
            string versionFile = Path.Combine(dir, Path.GetRandomFileName());
            version.SaveFile(versionFile);
            string zipFile = Path.Combine(dir, Path.GetRandomFileName() + Constant.UserSettingDataVersionExtensionName);
            // In Update mode ZipFile.Open creates the file if it does not exist; the version entry
            // is added first, and the first test checks that order.
            using (var archive = ZipFile.Open(zipFile, ZipArchiveMode.Update))
            {
                archive.CreateEntryFromFile(versionFile, Constant.UserSettingDataVersionFileName);
                var userData = GetUserSettingFileInfo(UserSettingFileTypes.ユーザーデータ);
                // With withUserData false, or with no saved file, the archive holds only the
                // version entry; the last refusal case uses this.
                if (withUserData && File.Exists(userData.FilePath))
                {
                    // The entry takes the saved file's own name, which is why the tests look for
                    // AlmVariableData.json.
                    archive.CreateEntryFromFile(userData.FilePath, Path.GetFileName(userData.FilePath));
                }
            }
            return zipFile;
        }

        /// <summary>
        /// An app name and version equal to the running program's, the combination the check should
        /// accept.
        /// </summary>
        private static UserSettingDataVersion programVersion() => new UserSettingDataVersion { AppName = "BRAREREX", AppVersion = Constant.ProgramVersion };

        private string extract(string zipFile)
        {
            // A random folder for each extraction, so a test can extract several archives without
            // a clash.
            string zipDir = Path.Combine(dir, Path.GetRandomFileName());
            ZipFile.ExtractToDirectory(zipFile, zipDir);
            return zipDir;
        }

        /// <summary>
        /// Calls the private static check through reflection and unboxes its bool result.
        /// </summary>
        private static bool accepted(string zipDir) =>
            (bool)typeof(UserSettingDataLogic).GetMethod("CheckImportFile", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { zipDir });

        [Fact]
        public void ExportedUserDataIsAcceptedByTheImportCheck()
        {
            bm.UserData.DesignDistricts.Add(new DesignDistrict { ID = 1001, CombinationDistrictName = "ユーザー地区", OutdoorConditionID = 2 });
            bm.UserData.IndoorConditions.Add(new IndoorCondition { ID = 1001, Name = "ユーザー室", SummerDB = 25.5m, SummerRH = 45, WinterDB = 21, WinterRH = 40 });
            bm.UserData.TextDataImportPresetContainer.Items.Add(new TextDataImportPreset("室一覧", TextDataImportPreset.CharacterCodes.UTF8, TextDataImportPreset.Delimiters.タブ, TextDataImportPreset.NewLineCodes.LF, "2", new[] { ImportRoomCols.階, ImportRoomCols.室名 }.ToList()));
            // Must come before export, since export copies the user data file from disk.
            bm.SaveUserData();

            string zipFile = export(programVersion());
            using (var zip = ZipFile.OpenRead(zipFile))
            {
                // Exactly two entries, in the order export adds them.
                Assert.Equal(new[] { "_DataVersion.json", "AlmVariableData.json" }, zip.Entries.Select(e => e.FullName));
            }
            string zipDir = extract(zipFile);
            Assert.Equal("BRAREREX", UserSettingDataVersion.LoadData(Path.Combine(zipDir, "_DataVersion.json")).AppName);
            Assert.True(accepted(zipDir));

            // the archive carries the user data file as the program saved it
            var userData = GetUserSettingFileInfo(UserSettingFileTypes.ユーザーデータ);
            // The bytes are equal, so the archive holds the saved file unchanged.
            Assert.Equal(File.ReadAllBytes(userData.FilePath), File.ReadAllBytes(Path.Combine(zipDir, "AlmVariableData.json")));
            var saved = EntityBase.DeserializeJsonFile<AlmUserMaster>(Path.Combine(zipDir, "AlmVariableData.json"));
            Assert.Equal("ユーザー地区", Assert.Single(saved.DesignDistricts).CombinationDistrictName);
            Assert.Equal(25.5m, Assert.Single(saved.IndoorConditions).SummerDB);
            Assert.Equal(new[] { ImportRoomCols.階, ImportRoomCols.室名 }, saved.TextDataImportPresetContainer.Items.Single(x => x.Name == "室一覧").RoomColList.ToArray());
        }

        [Fact]
        public void ArchivesOfOtherProgramsOrVersionsOrWithoutUserDataAreRefused()
        {
            // Saving makes the user data file exist, so the first three refusals cannot come from
            // a missing file.
            bm.SaveUserData();
            Assert.False(accepted(extract(export(new UserSettingDataVersion { AppName = "OTHER", AppVersion = Constant.ProgramVersion }))));
            Assert.False(accepted(extract(export(new UserSettingDataVersion { AppName = "BRAREREX", AppVersion = new Version(7, 0, 6, 9) }))));
            // One build above the running program, with revision 0; for example 7.1.2.x gives
            // 7.1.3.0.
            var newer = new Version(Constant.ProgramVersion.Major, Constant.ProgramVersion.Minor, Constant.ProgramVersion.Build + 1, 0);
            Assert.False(accepted(extract(export(new UserSettingDataVersion { AppName = "BRAREREX", AppVersion = newer }))));
            Assert.False(accepted(extract(export(programVersion(), withUserData: false))));
        }
    }
}

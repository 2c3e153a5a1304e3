/*
 * Tests DocumentManager by pointing its static file paths at a new temporary folder that holds a
 * master file with one district, then saving and loading documents with managers named "a" and
 * "b". They check the document contents, the lock result and read-only state, and that master and
 * user data come from their own files. Managers are found again by name through
 * DocumentManager.Get, so Dispose releases both names' locks before deleting the folder.
 */
using System;
using System.IO;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.CommonEntity;
using Xunit;

namespace Brarerex.Tests.Framework
{
    /// <summary>
    /// DocumentManager keeps the data file paths in static state, so these tests run in one class
    /// (one after another), each with its own folder.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class DocumentManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dm-" + Path.GetRandomFileName());

        public DocumentManagerTests()
        {
            Directory.CreateDirectory(dir);
            // The paths are set before any manager loads; MasterFilePath, read just below, is the
            // first of the three.
            DocumentManager.SetFilePaths(Path.Combine(dir, "AlmConstantData.json"), Path.Combine(dir, "user", "AlmVariableData.json"), Path.Combine(dir, "user", "AlmSettings.json"));
            var master = new AlmMaster();
            master.DesignDistricts.Add(new DesignDistrict { ID = 1, CombinationDistrictName = "東京" });
            // This single district, 東京 with ID 1, is the one
            // MasterAndUserDataAreReadFromTheirFiles expects to find in the master data.
            File.WriteAllText(DocumentManager.MasterFilePath, EntityBase.SerializeJson(master, null));
        }

        public void Dispose()
        {
            // A test may end with "a" or "b" still holding a document lock, so both are released
            // before the folder goes.
            DocumentManager.Get("a")?.UnlockFile();
            DocumentManager.Get("b")?.UnlockFile();
            Directory.Delete(dir, true);
        }

        private string saveNewDocument(string subject)
        {
            var dm = new DocumentManager("a");
            // An empty path starts a new document with no file path, as the second test confirms.
            Assert.True(dm.TryLoad(""));
            dm.DocData.Information.Subject = subject;
            dm.DocData.Rooms.Add(new Room { ID = 1, ViewOrder = 1, Number = "101", FloorName = "1F" });
            string path = Path.Combine(dir, "doc.issal7");
            // After saving, "a" keeps the file locked; SecondLoadOfALockedFileIsReadOnlyAndBusy
            // relies on that lock.
            Assert.True(dm.TrySave(path));
            return path;
        }

        [Fact]
        public void SavedDocumentOpensAgain()
        {
            string path = saveNewDocument("物件A");
            // With the lock released, "b" opens the file writable with Success instead of
            // read-only and Busy.
            DocumentManager.Get("a").UnlockFile();

            var dm = new DocumentManager("b");
            Assert.True(dm.TryLoad(path));
            Assert.Equal(path, dm.FilePath);
            Assert.Equal("物件A", dm.DocData.Information.Subject);
            Assert.Equal("101", Assert.Single(dm.DocData.Rooms).Number);
            Assert.False(dm.IsReadonly);
            Assert.Equal(DocumentModel.LockFileResult.Success, dm.LockResult);
        }

        [Fact]
        public void MasterAndUserDataAreReadFromTheirFiles()
        {
            var first = new DocumentManager("a");
            Assert.True(first.TryLoad(""));
            Assert.Empty(first.UserData.DesignDistricts);
            first.UserData.DesignDistricts.Add(new DesignDistrict { ID = 1001, CombinationDistrictName = "ユーザー地区" });
            // The district goes to the user file, so a fresh manager reads it back beside the one
            // master district.
            first.SaveUserData();

            var second = new DocumentManager("b");
            Assert.True(second.TryLoad(""));
            Assert.Equal("東京", Assert.Single(second.MasterData.DesignDistricts).CombinationDistrictName);
            Assert.Equal(1001, Assert.Single(second.UserData.DesignDistricts).ID);
            Assert.Null(second.FilePath);
        }

        [Fact]
        public void SecondLoadOfALockedFileIsReadOnlyAndBusy()
        {
            string path = saveNewDocument("物件B");

            var other = new DocumentManager("b");
            Assert.True(other.TryLoad(path));
            Assert.Equal("物件B", other.DocData.Information.Subject);
            Assert.True(other.IsReadonly);
            Assert.Equal(DocumentModel.LockFileResult.Busy, other.LockResult);
        }

        /// <summary>
        /// A failed save or load tells the user (a WPF message box with the file and the cause); Mono
        /// has no WPF, so here reaching that box fails to load PresentationFramework.
        /// </summary>
        [Fact]
        public void FailedSaveAndLoadReachTheMessageBox()
        {
            saveNewDocument("物件C");
            string held = Path.Combine(dir, "held.issal7");
            // FileShare.None keeps the file held open, so saving over it fails.
            using (new FileStream(held, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                var save = Assert.Throws<FileNotFoundException>(() => DocumentManager.Get("a").TrySave(held));
                Assert.StartsWith("PresentationFramework", save.FileName);
            }

            // With no master file, even a new document fails to load and reaches the message box.
            File.Delete(DocumentManager.MasterFilePath);
            var load = Assert.Throws<FileNotFoundException>(() => new DocumentManager("b").TryLoad(""));
            Assert.StartsWith("PresentationFramework", load.FileName);
        }
    }
}

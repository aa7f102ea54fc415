/*
 * Tests the JSON-backed user settings: values written through Settings.UserData are reread by new
 * UserData instances from their file, stored values convert to the requested type, and blobs and
 * undo entries round-trip. The last test seeds a legacy user database and checks that a new
 * UserData migrates the known names and removes the old file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using talnenia.Controller;
using Xunit;

namespace talnenia.Common.Tests
{
    [Collection("Library")]
    public class SettingsTests
    {
        [Fact]
        public void UserDataSettingIsReadBackFromItsFile()
        {
            // Flipping the current value guarantees the write changes the file.
            bool value = !Settings.UserData.AutoUpdateSoftware;
            Settings.UserData.AutoUpdateSoftware = value;

            // A fresh UserData reads from disk, so this checks persistence and not an in-memory
            // copy.
            Assert.Equal(value, new UserData().AutoUpdateSoftware);

            // A setting made before anything is read keeps the others in the file.
            new UserData().SetProperty("x", "TestSetFirst");
            Assert.Equal(value, new UserData().AutoUpdateSoftware);
        }

        [Fact]
        public void StoredValuesConvertToTheTypeAskedFor()
        {
            Settings.UserData.SetProperty(1L, "TestNumber");
            Settings.UserData.SetProperty("abc", "TestText");
            Settings.UserData.SetProperty(new List<int> { 1, 2 }, "TestList");
            Settings.UserData.AVUpdateInterval = TimeSpan.FromMinutes(90);
            var reread = new UserData();

            // The stored number 1 is read back as true when a bool is asked for.
            Assert.True(reread.GetProperty("TestNumber", false));
            // Text that cannot become an int yields the given default, 7.
            Assert.Equal(7, reread.GetProperty("TestText", 7));
            Assert.Equal(new List<int> { 1, 2 }, reread.GetProperty("TestList", new List<int>()));
            Assert.Equal(TimeSpan.FromMinutes(90), reread.AVUpdateInterval);
            Assert.Equal("none", reread.GetProperty("TestAbsent", "none"));
        }

        [Fact]
        public void BlobIsSavedReadAndDeleted()
        {
            // The SDK folder is created first because blobs are saved there.
            Directory.CreateDirectory(TalneniaFolderPaths.SDKFolderPath);

            Settings.UserData.SaveBlob("test.blob", "blob data");
            Assert.Equal("blob data", Settings.UserData.ReadBlob("test.blob"));

            Settings.UserData.DeleteBlob("test.blob");
            // A deleted blob reads back as an empty string, not null.
            Assert.Equal(string.Empty, Settings.UserData.ReadBlob("test.blob"));
        }

        [Fact]
        public void UndoEntriesAreAddedReadAndRemoved()
        {
            var undo = new UndoData();
            undo.Add("100", "first");
            undo.Add("200", "second");

            var reread = new UndoData();
            // Entries keep their insertion order, and an index past the end gives null.
            Assert.Equal(new System.Tuple<string, string>("200", "second"), reread.GetAt(1));
            Assert.Null(reread.GetAt(5));
            Assert.True(reread.Remove("100"));
            // Removing an id that is already gone returns false.
            Assert.False(reread.Remove("100"));
            Assert.Equal("200", new UndoData().GetAt(0).Item1);
            // The remaining entry is removed so later runs start with an empty undo list.
            reread.Remove("200");
        }

        [Fact]
        public void LegacyUserDataIsMigratedAndRemoved()
        {
            string legacy = Path.Combine(TalneniaFolderPaths.AppDataProductFolder, ControllerConstants.UserDatabaseName);
            Directory.CreateDirectory(TalneniaFolderPaths.AppDataProductFolder);
            Utils.SaveJSONToFile(legacy, new LegacyUserData
            {
                UserSettingsTable = new[]
                {
                    new NameValueColumns { Name = "SelectedTheme", Value = "Dark" },
                    new NameValueColumns { Name = "NotAProperty", Value = "x" },
                    new NameValueColumns { Name = "LastCheckForUpdate", Value = "638500000000000000" },
                }
            });

            // Building UserData performs the migration.
            var userData = new UserData();

            Assert.False(File.Exists(legacy));
            Assert.Equal("Dark", userData.GetProperty("SelectedTheme", ""));
            // A name that is not a known property is dropped during the migration.
            Assert.Equal("", userData.GetProperty("NotAProperty", ""));
            // The stored ticks string is read back as a DateTime with those ticks.
            Assert.Equal(new DateTime(638500000000000000), userData.LastCheckForUpdate);
            // A second instance sees the same value, so the migrated data was written to the new
            // file.
            Assert.Equal(new DateTime(638500000000000000), new UserData().LastCheckForUpdate);
        }
    }
}

/*
 * Exercises the Storage facade and its modules. It covers per-location get, set, has and delete,
 * delayed saving of dirty data and reading it back after a new login, keeping users apart, moving
 * unsaved changes between modules, the module self-test, and the global modal queue. Each test
 * starts after Hooks has run, and the tests that read or write keys rely on a user already being
 * signed in.
 */
using System.IO;
using Advent.Core;
using StandIn;
using StorageInterface;
using TMPro;
using UnityEngine;
using Xunit;
using Storage = StorageInterface.Storage;

namespace Program.Tests
{
    public class StorageTests : AppTest
    {
        public StorageTests() => Hooks();

        [Theory]
        [InlineData("PlayerPrefs")]
        [InlineData("Disk")]
        [InlineData("SessionStorage")]
        public void EachModuleGetsSetsHasAndDeletesTheSignedInUsersKeys(string location)
        {
            Storage.SetInt("level", 4, location);
            Storage.SetBool("sound", false, location);
            Storage.SetStringStringDictionary("map", new System.Collections.Generic.Dictionary<string, string> { ["a"] = "1" }, location);
            Assert.Equal(4, Storage.GetInt("level", location));
            Assert.False(Storage.GetBool("sound", location, true));
            Assert.Equal("1", Storage.GetStringStringDictionary("map", location)["a"]);
            Assert.True(Storage.HasKey("level", location));

            // DeleteKey takes the location first and the key second, the reverse of the getters'
            // order.
            Storage.DeleteKey(location, "level");
            Assert.False(Storage.HasKey("level", location));
            // A missing key returns the supplied default, here 7.
            Assert.Equal(7, Storage.GetInt("level", location, 7));
            Storage.DeleteKeys(location);
            Assert.False(Storage.HasKey("sound", location));
        }

        [Fact]
        public void DirtyModulesAreSavedAfterTheCountdownAndReadBackOnTheNextLogin()
        {
            // One call writes to both disk and PlayerPrefs and marks storage dirty.
            Storage.SetString("name", "Snowy", LocationEventData.DISK, LocationEventData.PLAYER_PREFS);
            Assert.True(Storage.IsStorageDirty);
            // After 3 seconds the save is still pending. After 6 it has run and written a file
            // named after the user under persistentDataPath/Storage.
            Engine.Tick(3f);
            Assert.True(Storage.IsStorageDirty);
            Engine.Tick(3f);
            Assert.False(Storage.IsStorageDirty);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Storage", "Advent Player.json")));

            // Logging out and back in reloads both locations from what was saved.
            Storage.LogoutUser();
            Storage.LoginUser("Advent Player");
            Assert.Equal("Snowy", Storage.GetString("name", "Disk"));
            Assert.Equal("Snowy", Storage.GetString("name", "PlayerPrefs"));
        }

        [Fact]
        public void UsersDoNotSeeEachOthersKeysAndCallsNeedASignIn()
        {
            Storage.SetString("name", "Snowy", "Disk");
            Storage.SaveAll();
            Storage.LogoutUser();
            // Reading a key with nobody signed in throws.
            Assert.Throws<System.Exception>(() => Storage.GetString("name", "Disk"));
            Storage.LoginUser("Other!");
            // The "!" is dropped from the user ID, and the new user sees none of the first user's
            // keys.
            Assert.Equal("Other", Storage.CurrentUserID);
            Assert.Null(Storage.GetString("name", "Disk"));
            // An unknown location name returns the supplied fallback.
            Assert.Equal("fallback", Storage.GetRaw("name", "Nowhere", "fallback"));
        }

        [Fact]
        public void UnsavedChangesExportAndImportIntoAnotherModule()
        {
            var source = new SessionStorageModule();
            var target = new DiskStorageModule();
            source.LoginUser("u");
            target.LoginUser("u");
            source.Set("a", "1");
            source.Set("b", "2");
            // Deleting "a" after setting it is itself an unsaved change, so after the import the
            // target has no "a" and holds "b" as "2".
            source.DeleteKey("a");

            target.ImportUnsavedChanges(source.ExportUnsavedChanges());
            Assert.False(target.HasKey("a"));
            Assert.Equal("2", target.Get("b"));
            // ExportData writes only the listed keys, as an items array of key/value pairs.
            Assert.Equal("{\"items\":[{\"key\":\"b\",\"value\":\"2\"}]}", target.ExportData(new[] { "b" }));
        }

        [Fact]
        public void ModuleTesterRunsAgainstTheThreeModules()
        {
            // The tester starts with nobody signed in. After one frame its byte and int values
            // read back from Disk and PlayerPrefs, and the log holds no line starting with
            // Exception.
            Storage.LogoutUser();
            Make<ModuleTester>("Tester");
            Engine.RunFrames(1);
            Assert.Contains("I have a bunch of bytes to convert", System.Text.Encoding.ASCII.GetString(Storage.GetBytes("BytesTest", "Disk")));
            Assert.Equal(int.MaxValue, Storage.GetInt("IntTest", "PlayerPrefs"));
            Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
        }

        [Fact]
        public void QueuedModalsOpenOneAndTwoButtonWindowsThatRunTheirActions()
        {
            string chosen = null;
            var updater = Make<UpdateOperator>("Updater");
            // The updater is disabled so its LateUpdate runs only when called here, and that call
            // opens the queued message.
            updater.enabled = false;
            GlobalPopupMessageQueue.ModalPopUpMessage("Saved", "Ok", () => chosen = "ok");
            updater.LateUpdate();
            var windows = GlobalPopUpWindows.instance;
            Assert.True(windows.modalPopup.window.gameObject.activeSelf);
            Assert.True(windows.background.gameObject.activeSelf);
            Assert.Equal("Saved", windows.modalPopup.message.text);
            // Clicking OK runs the message's action and hides the background.
            Click(windows.modalPopup.button);
            Assert.Equal("ok", chosen);
            Assert.False(windows.background.gameObject.activeSelf);

            // The left text and action come first, then the right.
            GlobalPopupMessageQueue.ModalTwoOptionPopUpMessage("Retry?", "Quit", "Retry", () => chosen = "quit", () => chosen = "retry");
            updater.LateUpdate();
            var two = windows.modalTwoOptionPopup;
            Assert.Equal(("Quit", "Retry"), (two.leftButtonText.text, two.rightButtonText.text));
            // The right button runs the second action and closes the two-option window.
            Click(two.rightButton);
            Assert.Equal("retry", chosen);
            Assert.False(two.window.gameObject.activeSelf);
        }
    }
}

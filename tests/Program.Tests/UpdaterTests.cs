/*
 * Checks the startup updater scene against a local test server that serves one changed data file.
 * The constructor makes an install folder holding a Mac patcher executable and publishes the
 * server's copy of data/level.txt. It also registers a scene holding one UpdateOperator with Mac
 * settings. Each test writes the local copy of that file, may wrap the scene builder, opens the
 * scene and runs the engine until a modal, an event or the next scene appears. Whether the local
 * file matches the served one decides between the update path and moving on to the login screen.
 */
using System.IO;
using System.Linq;
using System.Text;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class UpdaterTests : AppTest
    {
        /// <summary>
        /// Install folder of this test run; local game files are written relative to it.
        /// </summary>
        readonly string install;

        public UpdaterTests()
        {
            install = InstallFolder();
            // Selects the Mac branch, which reads macUpdateOperatorSettings below; one test
            // switches to Windows.
            Application.platform = RuntimePlatform.OSXPlayer;
            // The Mac patcher app that the update would start.
            Directory.CreateDirectory(Path.Combine(install, "Patcher.app/Contents/MacOS"));
            File.WriteAllText(Path.Combine(install, "Patcher.app/Contents/MacOS/Patcher"), "");
            // The served text differs from the level 1 text some tests write locally, so those
            // tests see exactly one file to download.
            Server.UpdateFiles["data/level.txt"] = Encoding.UTF8.GetBytes("level 2");
            Scene("UpdateScene", () =>
            {
                var updater = Make<UpdateOperator>("Update Operator");
                updater.updateStatusText = Make<TextMeshProUGUI>("Status");
                updater.nextSceneAfterUpdate = "LoginScreen";
                updater.macUpdateOperatorSettings = new UpdateOperatorSettings
                {
                    serverFileListURL = Server.FileListUrl,
                    serverDeadVersionListURL = Server.DeadVersionListUrl,
                    gameFullExe = "Advent",
                    patcherFullExe = "Patcher",
                    buildOperatingSystem = UpdateOperator.OperatingSystem.Mac
                };
            });
        }

        [Fact]
        public void TheUpdaterScreenFillsItsBarPerFileAndPromptsWhenTheUpdateIsReady()
        {
            Directory.CreateDirectory(Path.Combine(install, "data"));
            File.WriteAllText(Path.Combine(install, "data/level.txt"), "level 1");
            var scene = Engine.SceneContents["UpdateScene"];
            UpdaterUIManager ui = null;
            // Wraps the registered builder so the updater UI is created in the same scene and
            // captured for inspection.
            Engine.SceneContents["UpdateScene"] = s => { scene(s); ui = Scenes.UpdaterUI(); };
            Open("UpdateScene");
            // Before any file is fetched, the generic loader shows and the bar is hidden.
            Assert.True(Get<GameObject>(ui, "loaderObjects").activeSelf);
            Assert.False(Get<GameObject>(ui, "loadingBar").activeSelf);

            // RunUntil returns false if the prompt does not appear within 20 seconds of game time.
            // Once it appears, the bar must be full and must have replaced the loader.
            Assert.True(Engine.RunUntil(() => Get<GameObject>(ui, "updatePrompt").activeSelf, 20f));
            Assert.Equal(1f, Get<UnityEngine.UI.Image>(ui, "loaderFill").fillAmount);
            Assert.True(Get<GameObject>(ui, "loadingBar").activeSelf);
            Assert.False(Get<GameObject>(ui, "loaderObjects").activeSelf);
        }

        [Fact]
        public void UpToDateFilesLeadToTheNextScene()
        {
            Directory.CreateDirectory(Path.Combine(install, "data"));
            File.WriteAllText(Path.Combine(install, "data/level.txt"), "level 2");
            Open("UpdateScene");
            Assert.True(Engine.RunUntil(() => ActiveScene == "LoginScreen", 20f));
            // On Mac the file-list checksum is written under Application.dataPath.
            Assert.True(File.Exists(Path.Combine(Application.dataPath, "filelistChecksum")));
        }

        [Fact]
        public void WindowsBuildTakesTheWindowsSettingsAndKeepsTheChecksumBesideTheGame()
        {
            Application.platform = RuntimePlatform.WindowsPlayer;
            Directory.CreateDirectory(Path.Combine(install, "data"));
            File.WriteAllText(Path.Combine(install, "data/level.txt"), "level 2");
            var scene = Engine.SceneContents["UpdateScene"];
            // Replaces the Windows settings after the scene is built; they carry only the
            // file-list URL and the .exe names.
            Engine.SceneContents["UpdateScene"] = s => { scene(s); Object.FindObjectOfType<UpdateOperator>().windowsUpdateOperatorSettings =
                new UpdateOperatorSettings { serverFileListURL = Server.FileListUrl, gameFullExe = "Advent.exe", patcherFullExe = "Patcher.exe" }; };
            Open("UpdateScene");
            Assert.True(Engine.RunUntil(() => ActiveScene == "LoginScreen", 20f));
            // On Windows the checksum file lands in the install folder itself.
            Assert.True(File.Exists(Path.Combine(install, "filelistChecksum")));
        }

        [Fact]
        public void ChangedFileIsDownloadedCheckedAndTheUpdateIsOffered()
        {
            Directory.CreateDirectory(Path.Combine(install, "data"));
            File.WriteAllText(Path.Combine(install, "data/level.txt"), "level 1");
            Open("UpdateScene");
            Listen(UpdateOperator.FILE_DOWNLOADED_EVENT, UpdateOperator.UPDATE_READY_EVENT);

            // The first recorded event is expected to be the download of the only changed file,
            // numbered 1 of 1.
            Assert.True(Engine.RunUntil(() => Events.Any(e => e.name == UpdateOperator.UPDATE_READY_EVENT), 20f));
            var progress = (FileDownloadedEventData)Events.First().data;
            Assert.Equal((1, 1), (progress.currentFile, progress.totalFiles));
            // The new file is staged under the temporary cache path, keeping its relative path,
            // while the scene stays on the updater and waits for the Update choice.
            Assert.Equal("level 2", File.ReadAllText(Path.Combine(Application.temporaryCachePath, "UpdateDownloads/data/level.txt")));
            var modal = GlobalPopUpWindows.instance.modalTwoOptionPopup;
            Assert.True(modal.window.gameObject.activeSelf);
            Assert.Equal("Update", modal.rightButtonText.text);
            Assert.Equal("UpdateScene", ActiveScene);
        }

        [Fact]
        public void DeadVersionAsksForAReinstall()
        {
            // Listing the running version as dead on Mac makes the updater stop before it requests
            // the file list, as the last assert checks.
            Server.DeadMacVersions.Add(Application.version);
            Server.InstallerLink = "https://example.invalid/installer";
            Open("UpdateScene");

            var modal = GlobalPopUpWindows.instance.modalPopup;
            Assert.True(Engine.RunUntil(() => modal.window.gameObject.activeSelf, 20f));
            Assert.Equal("Reinstall", modal.buttonText.text);
            // The Reinstall button opens the installer link exactly once and asks the application
            // to quit.
            Click(modal.button);
            Assert.Equal(Server.InstallerLink, Engine.OpenedUrls.Single());
            Assert.True(Engine.QuitRequested);
            Assert.DoesNotContain("GET /update/fileList.txt", Server.Requests);
        }

        [Fact]
        public void UnreachableFileListOffersQuitOrRetry()
        {
            // Shutting the server down makes the file-list request fail.
            Server.Dispose();
            Open("UpdateScene");
            var modal = GlobalPopUpWindows.instance.modalTwoOptionPopup;
            Assert.True(Engine.RunUntil(() => modal.window.gameObject.activeSelf, 20f));
            Assert.Equal(("Quit", "Retry"), (modal.leftButtonText.text, modal.rightButtonText.text));
        }
    }
}

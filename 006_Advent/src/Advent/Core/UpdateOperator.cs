/*
 * Checks for and stages an update for the installed game when the scene starts. A background
 * thread does the work. It first checks an optional dead-version list. It then downloads a
 * tab-separated file list of relative paths and MD5 hashes, compares each entry with the files
 * under the working directory, and downloads any missing or changed file into a temporary cache
 * folder, verifying each hash. The worker thread reports to the main thread only through plain
 * fields (status text, upToDate, needsToCloseAndOpenLauncher, filesDownloaded), and Update polls
 * them each frame to load the next scene, dispatch events or open the restart prompt. Accepting
 * the prompt launches an external patcher with the process id, source folder, destination, game
 * executable and file list checksum, then quits. An MD5 of the whole file list, stored beside the
 * game, lets a later run skip the scan when the list has not changed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel;
using System.Threading;
using UnityEngine.Events;
using TMPro;

namespace Advent.Core
{
    public class UpdateOperator : MonoBehaviour
    {
        /// <summary>
        /// Event names dispatched through EventManager from Update on the main thread; the file
        /// event carries the running count and the total number of files to update.
        /// </summary>
        public const string FILE_DOWNLOADED_EVENT = "UpdateOperator_FileDownloaded";
        public const string UPDATE_READY_EVENT = "UpdateOperator_UpdateReady";

        [HideInInspector] public string serverDeadVersionListURL = ""; // programmatically send down where dead.json would be in remote directory
        private string appVersion = ""; // programmatically send down how what the version of the user's current build is

        [Header("Dev Settings")]
        public bool allowExternalConfigFile = true; // if true, checks an external text file called externalConfigFileName for server url changes. Very useful for development testing.
        /// <summary>
        /// Resolved against Environment.CurrentDirectory; each line has the form key:=value, and
        /// blank lines or lines starting with # are skipped.
        /// </summary>
        public string externalConfigFileName = "pconfig.txt";
        public bool checkForUpdates = true; // if true will check the server you specify for updates (requires server url to be supplied through pconfig or baked into the launcher)

        [Header("Windows Settings")]
        public UpdateOperatorSettings windowsUpdateOperatorSettings;
        /// <summary>
        /// Its text is written to disk in the temporary cache as the updater batch file just before
        /// launch on Windows.
        /// </summary>
        public TextAsset windowsBatchFileText;

        [Header("Mac Settings")]
        public UpdateOperatorSettings macUpdateOperatorSettings;

        [Header("Display Messages and Text")]
        public string appNameInErrorMessages = "Paris"; // the name of the game or app that is displayed in error messages
        /// <summary>
        /// downloadingFileXOfTotal is used as a format string, with {0} as the 1-based file index
        /// and {1} as the total.
        /// </summary>
        public UpdateOperatorDisplayStatusMessages statusMessages;

        [Space]
        public string nextSceneAfterUpdate = ""; // the scene to go to after a succesfull update

        // used on both websites and offline versions
        [HideInInspector] public string tempDownloadFolder = ""; // folder set at runtime to store fetched updates in

        /// <summary>
        /// Subfolder of the temporary cache path where downloaded files are staged, keeping the
        /// same relative paths as in the file list.
        /// </summary>
        private const string TEMPORARY_DOWNLOAD_FOLDER = "UpdateDownloads";
        /// <summary>
        /// Cached on the main thread in CacheRequiredFields so that the worker thread never reads
        /// the Unity property itself.
        /// </summary>
        private string temporaryCachePath;

        private enum WebClientDownloadErrorCode
        {
            OK,
            TimedOut
        }

        /// <summary>
        /// Reset to OK at the start of each download and set to TimedOut by the main-thread
        /// watchdog or by the completion handler; the worker thread checks it once the wait ends.
        /// </summary>
        private WebClientDownloadErrorCode downloadError = WebClientDownloadErrorCode.OK;
        /// <summary>
        /// Shared between threads: the worker stores the active client here, and Update's watchdog
        /// cancels it and clears the field when the timer runs out.
        /// </summary>
        private WebClient downloadWebClient = null;
        public float downloadTimeOutTime = 5.0f; // how much connection lost before the download thread is killed and assumed interrupted
        /// <summary>
        /// Counts down in unscaled seconds while a download is busy and is refilled from
        /// downloadTimeOutTime at each download start and each progress event, so the initial 999
        /// is never used for timing.
        /// </summary>
        private float downloadTimeOutTimer = 999f;
        /// <summary>
        /// Consecutive hash mismatches for the current file; reaching DOWNLOAD_FAILURE_LIMIT aborts
        /// the update with an exception.
        /// </summary>
        private int downloadFailures = 0;
        private const int DOWNLOAD_FAILURE_LIMIT = 3;
        /// <summary>
        /// Set by MarkFileForDownload as soon as any entry is missing or outdated.
        /// </summary>
        private bool gameNeedsToUpdate = false;

        [HideInInspector] public string serverFileListURL = ""; // set this somewhere (for instance Keep alive launcher)

        [Tooltip("Full application name for your Game including the .exe i.e. Game.exe")]
        [HideInInspector] public string gameFullExe = ""; // set this somewhere (for instance Keep alive launcher)
        [Tooltip("Full relative path to the patcher.exe.  Should be example PatcherFolder/Patcher.exe if on Unity 2017+, otherwise just Patcher.exe")]
        [HideInInspector] public string patcherFullExe = ""; // set this somewhere (for instance Keep alive launcher)

        /// <summary>
        /// Both paths use forward slashes once CacheRequiredFields runs; dataPath only matters on
        /// Mac, where the checksum file is kept there.
        /// </summary>
        private string rootDirectory = "";
        private string dataPath = "";

        /// <summary>
        /// Written by the worker thread through DisplayStatusText and copied into updateStatusText
        /// by Update every frame.
        /// </summary>
        private string currentStatusMessage = "Downloading file list...";

        // dictionary of files to update in memory
        private Dictionary<string, string> filesToUpdate = new Dictionary<string, string>();

        public TextMeshProUGUI updateStatusText;

        //these are used to determine how the locator proceeds after the patching process
        private bool upToDate = false;
        /// <summary>
        /// Set on the worker thread by RequestPatcher and cleared by Update after the restart
        /// prompt opens, so the prompt appears once per request.
        /// </summary>
        private bool needsToCloseAndOpenLauncher = false;
        /// <summary>
        /// Refreshed every frame from either Control key and read by the worker thread during the
        /// checksum-skip window.
        /// </summary>
        private bool cancelChecksumCheck = false;
        // Counted by the update thread, reported on the main thread.
        private int filesDownloaded = 0;
        /// <summary>
        /// Last count sent with FILE_DOWNLOADED_EVENT; Update dispatches only when it differs from
        /// filesDownloaded.
        /// </summary>
        private int filesDownloadedReported = 0;

        /// <summary>
        /// Chooses the Mac or Windows branches throughout; Linux takes neither launch branch in
        /// StartPatcherAndClose.
        /// </summary>
        [HideInInspector] public OperatingSystem buildOperatingSystem;

        public enum OperatingSystem { Windows, Mac, Linux }

        [HideInInspector] public bool showDebugText = false;
        [HideInInspector] public Text debugText;
        [HideInInspector] public ScrollRect debugScrollRect;
        /// <summary>
        /// Log text gathered by AddMessage on either thread and shown through debugText by Update.
        /// </summary>
        [HideInInspector] private string debugTextValue = "";

        /// <summary>
        /// The same file name is used for the installed-game checksum and for the marker in the
        /// temporary cache that records which file list the staged downloads belong to.
        /// </summary>
        private const string CHECKSUM_FILENAME = "filelistChecksum";
        /// <summary>
        /// Hash of the raw file list text, passed to the patcher as its last argument.
        /// </summary>
        private string md5FileListTextChecksum = null;
        /// <summary>
        /// Non-null only on Mac when the file list header's second field starts with v1.0; it then
        /// gathers one "field3:path" line per file to update.
        /// </summary>
        private StringBuilder permissionsList = null;

        /// <summary>
        /// Kept so that OnDestroy can abort the check if the scene is torn down mid-update.
        /// </summary>
        private Thread updatingThread;

        private void Start()
        {
            // Config file values are assigned after the platform settings run, so they win over
            // anything those settings assign to the same fields.
            SetPlatformSpecificUpdateSettings();
            CheckExternalDebugConfigData();

            // When updating is not allowed, the game moves straight on to the post-update scene
            // without starting any thread.
            if (AllowedToUpdate())
            {
                CacheRequiredFields();
                // Must run after CacheRequiredFields, because it relies on patcherFullExe already
                // using forward slashes.
                GetPatcherExecutableFilePathForMac();
                StartUpdateInNewThread();
            }
            else
            {
                GoToPostUpdateScene();
            }

            SetDebugTextVisibility();
        }

        void SetPlatformSpecificUpdateSettings()
        {
            // Any other platform, including a Mac editor, falls through to the mac settings.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                windowsUpdateOperatorSettings.updateOperatorSettings(this);
            }
            else
            {
                macUpdateOperatorSettings.updateOperatorSettings(this);
            }
        }

        /// <summary>
        /// Only the keys fileListURL and deadVersionListURL are recognised; other keys are ignored
        /// silently.
        /// </summary>
        void CheckExternalDebugConfigData()
        {
            // external config file
            if (allowExternalConfigFile)
            {
                var currentFolder = Environment.CurrentDirectory;

                var configFilePath = Path.Combine(currentFolder, externalConfigFileName);

                if (File.Exists(configFilePath))
                {
                    var configContents = File.ReadAllLines(configFilePath);

                    foreach (var current in configContents)
                    {
                        if (string.IsNullOrWhiteSpace(current) || current == string.Empty || current.StartsWith("#", StringComparison.Ordinal))
                        {
                            continue;
                        }
                        
                        // Splitting into at most two parts lets the value itself contain ":=",
                        // e.g. "fileListURL := a:=b" yields key "fileListURL" and value "a:=b"; a
                        // line like ":=x" leaves one part after empty entries are removed and is
                        // skipped.
                        var splitOnEquals = current.Split(new[] { ":=" }, 2, StringSplitOptions.RemoveEmptyEntries);

                        if (splitOnEquals.Length != 2)
                        {
                            continue;
                        }

                        var key = splitOnEquals[0].Trim();
                        var value = splitOnEquals[1].Trim();

                        switch (key)
                        {
                            case "fileListURL":
                                serverFileListURL = value;
                                break;
                            case "deadVersionListURL":
                                serverDeadVersionListURL = value;
                                break;
                        }
                    }
                }
            }
        }

        bool AllowedToUpdate()
        {
            // Process.ToString() includes the process name in parentheses, so the last test stops
            // updating whenever the current process is named Unity, as the editor is.
            return (checkForUpdates && serverFileListURL != "" && gameFullExe != "" && patcherFullExe != "" && Process.GetCurrentProcess().ToString() != "System.Diagnostics.Process (Unity)");
        }

        /// <summary>
        /// Unity properties are read here on the main thread and normalised to forward slashes, so
        /// later path building and comparison on the worker thread use one separator.
        /// </summary>
        private void CacheRequiredFields()
        {
            temporaryCachePath = Application.temporaryCachePath;

            appVersion = Application.version;
            
            dataPath = Application.dataPath.Replace("\\", "/");
            rootDirectory = Environment.CurrentDirectory.Replace("\\", "/");
            gameFullExe = gameFullExe.Replace("\\", "/");
            patcherFullExe = patcherFullExe.Replace("\\", "/");
        }

        /// <summary>
        /// Turns a bundle path into the executable inside it, e.g. "Patcher/Updater" becomes
        /// "Patcher/Updater.app/Contents/MacOS/Updater", checked relative to the current directory;
        /// if that file is absent the next scene is loaded.
        /// </summary>
        private void GetPatcherExecutableFilePathForMac()
        {
            if (buildOperatingSystem == OperatingSystem.Mac)
            {
                var updaterAppFullPath = patcherFullExe + ".app/Contents/MacOS/" + GetMacPatcherExeName();

                if (File.Exists(updaterAppFullPath))
                {
                    patcherFullExe = updaterAppFullPath;
                }
                else
                {

                    GoToPostUpdateScene();
                }
            }
        }

        /// <summary>
        /// Returns the text after the last slash, so "Patcher/Updater" gives "Updater" and a bare
        /// "Updater" is returned unchanged.
        /// </summary>
        private string GetMacPatcherExeName()
        {
            if (patcherFullExe.Contains("/"))
            {
                var lastSlash = patcherFullExe.LastIndexOf("/");
                return patcherFullExe.Substring(lastSlash + 1, patcherFullExe.Length - (lastSlash + 1));
            }
            else
            {
                return patcherFullExe; // if the input is just a straight name
            }
        }

        void StartUpdateInNewThread()
        {
            // The thread's only result is the bool stored in upToDate, which Update reads on the
            // main thread.
            ThreadStart updateCheckingThread = new ThreadStart(() => { CheckForUpdates(); });

            updatingThread = new Thread(updateCheckingThread);
            updatingThread.Start();
        }

        /// <summary>
        /// The scroll view is hidden by scaling it to zero rather than by deactivating it.
        /// </summary>
        void SetDebugTextVisibility()
        {
            if (showDebugText && debugText && debugScrollRect)
            {
                debugScrollRect.transform.localScale = Vector3.one;
            }
            else if (debugScrollRect)
            {
                debugScrollRect.transform.localScale = Vector3.zero;
            }
        }

        void Update()
        {
            // Holding either Control key while the worker waits in DetectChecksumSkipCancelInput
            // forces a full scan even when the checksum matches.
            cancelChecksumCheck = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            
            DetectConnectionLostDuringUpdate();

            // Status changes from the worker reach the screen here, at most one frame late.
            updateStatusText.text = currentStatusMessage;
            if (showDebugText)
            {
                debugText.text = debugTextValue;
            }

            // I'm keeping this here so this can run on the main thread with Unity Engine functions
            if (upToDate && !needsToCloseAndOpenLauncher)
            {
                // upToDate is cleared after the load so the scene change happens once; a failed or
                // pending update leaves it false, so this branch never runs in those cases.
                GoToPostUpdateScene();
                upToDate = false;
            }

            // Several increments between frames collapse into one event; e.g. if the worker
            // reaches 3 while 1 was last reported, a single event goes out with 3 and the current
            // total.
            if (filesDownloaded != filesDownloadedReported)
            {
                filesDownloadedReported = filesDownloaded;
                EventManager.instance.DispatchEvent(FILE_DOWNLOADED_EVENT, new FileDownloadedEventData(filesDownloaded, filesToUpdate.Count));
            }

            if (needsToCloseAndOpenLauncher)
            {
                // Runs once per request because needsToCloseAndOpenLauncher is cleared right
                // after.
                EventManager.instance.DispatchEvent(UPDATE_READY_EVENT);
                OpenRestartModalWindow();
                needsToCloseAndOpenLauncher = false;
            }
        }

        /// <summary>
        /// Drains the global popup queue on the main thread, so actions queued by the worker thread
        /// (error popups, for example) can touch Unity UI; null entries are dequeued and skipped.
        /// </summary>
        public void LateUpdate()
        {
            while (GlobalPopupMessageQueue.messageQueue.Count > 0)
            {
                var currentMessage = GlobalPopupMessageQueue.messageQueue.Dequeue();

                currentMessage?.Invoke();
            }
        }

        #region Exception Handling

        /// <summary>
        /// Leaving the scene or quitting while the worker thread is still checking aborts that
        /// thread.
        /// </summary>
        void OnDestroy()
        {
            if (updatingThread != null)
            {
                updatingThread.Abort();
                AddMessage("[Game Exit] Aborted Patching Thread!");
            }
        }

        /// <summary>
        /// The timer only runs while a client is busy; at zero the download is cancelled, marked
        /// TimedOut, and the field is cleared so the cancel is not repeated on later frames.
        /// </summary>
        void DetectConnectionLostDuringUpdate()
        {
            if (downloadWebClient != null && downloadWebClient.IsBusy)
            {
                downloadTimeOutTimer -= Time.unscaledDeltaTime;
                if (downloadTimeOutTimer <= 0.0f)
                {
                    downloadWebClient.CancelAsync();
                    downloadError = WebClientDownloadErrorCode.TimedOut;
                    downloadWebClient = null;
                }
            }
        }

        #endregion

        #region Modal/Status Messages

        /// <summary>
        /// The right button launches the patcher and quits; the left button only quits.
        /// </summary>
        void OpenRestartModalWindow()
        {
            var confirmationPopUp = GlobalPopUpWindows.instance.modalTwoOptionPopup;

            confirmationPopUp.Reset()
                .SetRightButtonText("Update")
                .SetRightButtonAction(StartPatcherAndClose)
                .SetLeftButtonText("Close")
                .SetLeftButtonAction(CloseGame)
                .SetMessage("There's an update available\nwith new features!")
                .Open();
        }

        /// <summary>
        /// Called from Start and Update on the main thread; an empty nextSceneAfterUpdate throws
        /// rather than leaving the player on the update screen unnoticed.
        /// </summary>
        void GoToPostUpdateScene()
        {
            AddMessage("Going to Post Update Scene");

            if (!string.IsNullOrEmpty(nextSceneAfterUpdate))
            {
                SceneManager.LoadScene(nextSceneAfterUpdate);
            }
            else
            {
                throw new ArgumentNullException("nextSceneAfterUpdate", "NextSceneAfterUpdate field is missing!");
            }
        }
        
        /// <summary>
        /// Text is added to debugTextValue only when a debugText component is assigned; every
        /// message still goes to the Unity log.
        /// </summary>
        void AddMessage(string message)
        {
            if (debugText)
            {
                debugTextValue += message + "\r\n";
            }

            UnityEngine.Debug.Log(message);
        }

        #endregion


        /// <summary>
        /// Entry point of the worker thread.
        /// </summary>
        void CheckForUpdates()
        {
            upToDate = CheckFiles();
        }

        // main loop of the filelist checking
        public bool CheckFiles()
        {
            // Runs the whole check in a fixed order and returns true only when the game is up to
            // date. A dead version, an update waiting for the patcher, and any exception all
            // return false, so Update does not load the next scene in those cases. Each exception
            // type shows its own popup.
            var success = false;

            try
            {
                // Checked first, so a dead build never downloads the file list.
                CheckIfGameVersionIsDead(out var isDead);

                if (isDead)
                {
                    return success;
                }
                
                DownloadFileList(out string fileListText);
                // Any change at all in the list text, even in one hash, gives a new checksum and
                // forces a full scan.
                md5FileListTextChecksum = GetStringMD5Hash(fileListText);

                // A match with the stored checksum skips scanning and downloading completely and
                // goes straight to the up-to-date path.
                if (!CheckIfApplicationAlreadyUpdatedToThisFilelist(md5FileListTextChecksum))
                {
                    AnalyzeDownloadedFileList(fileListText, out var _files);

                    ScanFilelistForFilesToUpdate(_files);

                    // The Mac write test runs only when something needs replacing, and its failure
                    // is routed into the UnauthorizedAccessException handler below.
                    if (gameNeedsToUpdate && buildOperatingSystem == OperatingSystem.Mac && MacCheckIfAdminRightsAreNeeded())
                    {
                        throw new UnauthorizedAccessException("Sorry, Mac can't self-update without admin permissions yet.");
                    }

                    // Before anything is downloaded, installed paths that block a listed file are
                    // deleted: a folder sitting where a file should go, or a file standing in for
                    // one of its parent folders.
                    DetectFileConflicts(out var markedPaths);

                    ResolveFileConflicts(markedPaths);

                    // The staged downloads are kept only if they belong to this same file list;
                    // the marker is then rewritten for the current list.
                    PurgeTempDownloadFolderIfNeeded(md5FileListTextChecksum);

                    AddFilelistHashSignatureToTempFolder(md5FileListTextChecksum);

                    // Files already staged by an earlier, interrupted run are reused after their
                    // hashes check out.
                    DownloadMissingFilesToTempFolder();

                    CreateFilePermissionsListIfNeeded();

                    if (gameNeedsToUpdate)
                    {
                        // Returns false so that Update shows the restart prompt instead of loading
                        // the next scene.
                        RequestPatcher();

                        return success;
                    }
                }

                // Reached when no file needed replacing or the checksum already matched; a failed
                // write is only logged.
                AttemptToFileWriteFilelistMD5(md5FileListTextChecksum);
                DisplayStatusText(statusMessages.gameUpToDate);
                // Keeps the up-to-date message visible for two seconds before Update changes
                // scene.
                Thread.Sleep(2000);
                success = true;
            }
            catch (WebException webException)
            {
                displayWebException(webException);

                DisplayStatusText(statusMessages.errorDetectedDuringUpdate);
            }
            catch (UnauthorizedAccessException unAuthorizedException)
            {
                displayUnauthorizedAccessException(unAuthorizedException);

                DisplayStatusText(statusMessages.errorDetectedDuringUpdate);
            }
            catch (Exception exception)
            {
                displayGenericException(exception);

                DisplayStatusText(statusMessages.errorDetectedDuringUpdate);
            }

            return success;
        }

        /// <summary>
        /// Writes the Mac permission lines collected during the scan to permissionsList.txt in the
        /// temporary cache.
        /// </summary>
        private void CreateFilePermissionsListIfNeeded()
        {
            if (buildOperatingSystem == OperatingSystem.Mac && permissionsList != null)
            {
                var permissionsFilePath = Path.Combine(temporaryCachePath, "permissionsList.txt");
                CreatePermissionsFileToDisk(permissionsFilePath);
            }
        }

        /// <summary>
        /// A blank URL, a failed download and unreadable JSON all count as not dead, so the update
        /// check continues.
        /// </summary>
        private void CheckIfGameVersionIsDead(out bool gameIsDead)
        {
            gameIsDead = false;
            
            if (string.IsNullOrWhiteSpace(serverDeadVersionListURL))
            {
                return;
            }
            
            DownloadDeadVersionFile(out var deadText);
            
            gameIsDead = InterpretDeadVersionData(deadText, out DeadVersionData deadData);
            
            if (gameIsDead)
            {
                AddMessage("This game version " + appVersion + " is dead. Reinstall it please.");
                
                // The popup's button opens the download link from dead.json, when one is given,
                // and then quits.
                GlobalPopupMessageQueue.ModalPopUpMessage("To get further updates, please re-install the application using the new installer that is found on alverio.com", "Reinstall", () =>
                {
                    if (!string.IsNullOrWhiteSpace(deadData.downloadLink))
                    {
                        Application.OpenURL(deadData.downloadLink);
                    }

                    CloseGame();
                });
            }
        }

        /// <summary>
        /// Download errors are logged and turned into empty text, which InterpretDeadVersionData
        /// treats as not dead.
        /// </summary>
        private void DownloadDeadVersionFile(out string deadText)
        {
            AddMessage("Downloading dead.json from " + serverDeadVersionListURL);
            
            using (var wc = new WebClient())
            {
                wc.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");
                
                try
                {
                    deadText = wc.DownloadString(serverDeadVersionListURL);
                }
                catch (Exception exception)
                {
                    AddMessage("Failed to download dead.json due to " + exception);
                    deadText = "";
                }
            }
        }
        
        /// <summary>
        /// Windows builds check windowsGameDeadVersions and every other OS value checks
        /// macGameDeadVersions, using exact string equality with Application.version; e.g.
        /// appVersion "1.2" matches an entry "1.2" but not "1.2.0". Any exception while parsing or
        /// looping yields false with deadData null.
        /// </summary>
        private bool InterpretDeadVersionData(string deadText, out DeadVersionData deadData)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(deadText))
                {
                    deadData = null;
                    return false;
                }

                deadData = JsonUtility.FromJson<DeadVersionData>(deadText);

                if (deadData == null)
                {
                    return false;
                }

                foreach (var current in buildOperatingSystem == OperatingSystem.Windows ? deadData.windowsGameDeadVersions : deadData.macGameDeadVersions)
                {
                    if (appVersion == current)
                    {
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                AddMessage("Failed to interpret dead.json data: " + exception);
                deadData = null;
            }

            return false;
        }

        /// <summary>
        /// A matching stored checksum means no scan is needed, unless the user holds Control during
        /// the three-second window.
        /// </summary>
        private bool CheckIfApplicationAlreadyUpdatedToThisFilelist(string checksum)
        {
            string checksumFilePath = GetChecksumFilePath();
            
            if (File.Exists(checksumFilePath) && File.ReadAllText(checksumFilePath) == checksum)
            {
                if (DetectChecksumSkipCancelInput())
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        private bool DetectChecksumSkipCancelInput()
        {
            // The pause gives the player time to hold Control, which Update samples on the main
            // thread; when the key is held, the cancel message then stays on screen for another
            // three seconds.
            Thread.Sleep(3000);

            if (cancelChecksumCheck)
            {
                DisplayStatusText(statusMessages.detectedChecksumCancel);
                Thread.Sleep(3000);
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Failures are only logged, so a read-only install still reaches the next scene; it just
        /// scans again on the next run.
        /// </summary>
        private void AttemptToFileWriteFilelistMD5(string hash)
        {
            var hashFilePath = GetChecksumFilePath();
            try
            {
                AddMessage("Attempting to write the filelist checksum to disk.");
                File.WriteAllText(hashFilePath, hash);
            }
            catch (UnauthorizedAccessException)
            {
                AddMessage("[PERMISSION CHECK] Not authorized to write the checksum!");
            }
            catch (Exception)
            {
                AddMessage("[PERMISSION CHECK] Error detected while writing the checksum!");
            }
        }

        private string GetChecksumFilePath()
        {
            // On Mac the file goes under Application.dataPath, inside the app bundle, and on other
            // systems beside the executable in the working directory.
            var path = buildOperatingSystem == OperatingSystem.Mac ? dataPath : rootDirectory;
            
            return Path.Combine(path, CHECKSUM_FILENAME);
        }

        /// <summary>
        /// Each listed path is checked once; the set removes duplicates before ResolveFileConflicts
        /// deletes anything.
        /// </summary>
        private void DetectFileConflicts(out HashSet<string> markedPaths)
        {
            markedPaths = new HashSet<string>();
            
            foreach (var filePath in filesToUpdate.Keys)
            {
                ScanPathForFileConflicts(filePath, markedPaths);
            }
        }

        /// <summary>
        /// The path is checked first as given (relative to the current directory, which was cached
        /// as rootDirectory) and then joined to the root. E.g. for "Data/a.bin": a directory at
        /// root/Data/a.bin is marked; otherwise, if root/Data is a file, root/Data is marked. The
        /// walk stops at the first file found on the way.
        /// </summary>
        private void ScanPathForFileConflicts(string missingFilePath, HashSet<string> markedPaths)
        {
            if (string.IsNullOrEmpty(missingFilePath))
            {
                return;
            }

            if (File.Exists(missingFilePath))
            {
                return;
            }

            var directoryAtFilePathItself = Path.Combine(rootDirectory, missingFilePath);
            
            if (Directory.Exists(directoryAtFilePathItself))
            {
                markedPaths.Add(directoryAtFilePathItself);
                return;
            }

            missingFilePath = missingFilePath.Replace("\\", "/");
            var folders = missingFilePath.Split('/');

            var currentPath = rootDirectory;
            foreach (var folderName in folders)
            {
                currentPath = Path.Combine(currentPath, folderName);

                if (File.Exists(currentPath))
                {
                    markedPaths.Add(currentPath);
                    return;
                }
            }
        }

        /// <summary>
        /// Any delete error is logged and passed on to CheckFiles' generic handler, which stops the
        /// update.
        /// </summary>
        private void ResolveFileConflicts(HashSet<string> markedPaths)
        {
            try
            {
                foreach (var current in markedPaths)
                {
                    ResolveFileConflict(current);
                }
            }
            catch
            (Exception exception)
            {
                AddMessage("Encountered an error while resolving file conflict");
                throw exception;
            }
        }

        /// <summary>
        /// A directory is deleted with everything in it.
        /// </summary>
        private static void ResolveFileConflict(string badPath)
        {
            if (File.Exists(badPath))
            {
                File.Delete(badPath);
            }

            if (Directory.Exists(badPath))
            {
                Directory.Delete(badPath, true);
            }
        }


        /// <summary>
        /// Reloading the active scene runs Start again, which repeats the whole check.
        /// </summary>
        void RetryUpdate()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        void displayWebException(Exception e)
        {
            AddMessage("Web Exception: " + e);

            // Quit closes the game and Retry reloads the scene.
            GlobalPopupMessageQueue.ModalTwoOptionPopUpMessage("Please check your internet connection and try again.", "Quit", "Retry", CloseGame, RetryUpdate);
        }

        void displayUnauthorizedAccessException(Exception e)
        {
            AddMessage("UnauthorizedAccessException: " + e);

            GlobalPopupMessageQueue.ModalPopUpMessage(appNameInErrorMessages + " ran into an issue and does not have permission to update files in the application's current directory.\nPlease run as an administrator.", "Quit", CloseGame);
        }

        void displayGenericException(Exception e)
        {
            AddMessage("Generic Exception: " + e);

            GlobalPopupMessageQueue.ModalPopUpMessage("Something went wrong during the update.\nPlease restart " + appNameInErrorMessages + " as an administrator. If that does not resolve the issue, please re-install " + appNameInErrorMessages + ".", "Quit", CloseGame);
        }

        // main download loop
        void DownloadMissingFilesToTempFolder()
        {
            AddMessage("Downloading missing files to temporary storage.");
            // index is 1-based for display, so the first file shows as "1 of N".
            var index = 1;

            CreateTempDownloadFolder();

            foreach (var fileNameWithPath in filesToUpdate)
            {
                AddMessage("Attempting to update " + fileNameWithPath.Key + " " + fileNameWithPath.Value);

                // display update status to user
                DisplayStatusText(string.Format(statusMessages.downloadingFileXOfTotal, index++, filesToUpdate.Count));

                // checkIfExistsInTempFolder is true here so that staged files from an earlier run
                // skip the network and go straight to hash verification.
                DownloadFile(fileNameWithPath.Key, fileNameWithPath.Value, true);
                // Counted only after verification succeeds, because a failed verification throws
                // before this line.
                filesDownloaded++;
            }
        }

        /// <summary>
        /// Rebuilds tempDownloadFolder on each run; CreateDirectory does nothing when the folder
        /// already exists.
        /// </summary>
        private void CreateTempDownloadFolder()
        {
            tempDownloadFolder = Path.Combine(temporaryCachePath, TEMPORARY_DOWNLOAD_FOLDER);
            Directory.CreateDirectory(tempDownloadFolder);
        }

        void ScanFilelistForFilesToUpdate(string[] _files)
        {
            AddMessage("Looking through " + _files.Length.ToString() + " files for updates.");
            DisplayStatusText(statusMessages.checkingForOutdatedFiles);

            var firstLine = _files[0].Split('\t', StringSplitOptions.RemoveEmptyEntries);

            if (firstLine.Length >= 2 && firstLine[1].StartsWith("v1.0") && buildOperatingSystem == OperatingSystem.Mac)
            {
                permissionsList = new StringBuilder();
            }

            // the very first item is always the absolute/base path (called the treeHash), which we don't care about here so we skip that one
            for (int i = 1; i < _files.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(_files[i]))
                {
                    continue;
                }

                var splitLine = _files[i].Split('\t', StringSplitOptions.None);

                if (splitLine.Length < 2)
                {
                    throw new IOException("Incorrectly formatted filelist entry! " + _files[i]);
                }

                splitLine[0] = splitLine[0].Replace("\\", "/");

                if (!IsPathInsideFolder(splitLine[0]))
                {
                    throw new IOException("Incorrectly formatted filelist entry! " + _files[i]);
                }

                if (File.Exists(Path.Combine(rootDirectory, splitLine[0])))
                {
                    CheckIfFileOutdated(splitLine);
                }
                else
                {
                    MarkFileForDownload("due to it being missing", splitLine);
                }
            }
        }

        /// <summary>
        /// Rejects absolute paths and any segment that is exactly ".." after trimming; e.g.
        /// "a/../b" is rejected while "a/..b" is accepted.
        /// </summary>
        private static bool IsPathInsideFolder(string relativePath)
        {
            if (Path.IsPathRooted(relativePath))
            {
                return false;
            }

            foreach (var segment in relativePath.Split('/'))
            {
                if (segment.Trim() == "..")
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The local hash is lowercase hex, so the listed hash has to be lowercase hex too, or
        /// every file counts as outdated.
        /// </summary>
        void CheckIfFileOutdated(string[] _md5split)
        {
            // get the MD5 checksum of that file
            if (GetFileMD5Hash(_md5split[0]) != _md5split[1])
            {
                // if the MD5's of the files don't equal the one downloaded, queue it for downloading
                MarkFileForDownload("due to mismatched md5", _md5split);
            }
        }

        /// <summary>
        /// With a permissions list, entries need at least four fields, because index 3 is read.
        /// </summary>
        void MarkFileForDownload(string why, string[] _md5split)
        {
            AddMessage("Updating file " + _md5split[0] + " " + why);

            // add the file to a Dictionary collection to mark it for future downloading
            filesToUpdate.Add(_md5split[0], _md5split[1]);

            // make sure to tell the system later that we must download files
            gameNeedsToUpdate = true;

            if (permissionsList != null)
            {
                permissionsList.Append(_md5split[3] + ":" + _md5split[0] + "\n");
            }
        }

        /// <summary>
        /// Records which file list the staged files belong to, for PurgeTempDownloadFolderIfNeeded
        /// on the next run.
        /// </summary>
        void AddFilelistHashSignatureToTempFolder(string fileListMD5)
        {
            File.WriteAllText(Path.Combine(temporaryCachePath, CHECKSUM_FILENAME), fileListMD5);
        }

        /// <summary>
        /// Deletes the staged downloads when there is no marker or its checksum differs from the
        /// current list; on a match they are kept for reuse.
        /// </summary>
        void PurgeTempDownloadFolderIfNeeded(string checksum)
        {
            var tempFilelistChecksumPath = Path.Combine(temporaryCachePath, CHECKSUM_FILENAME);

            if (!File.Exists(tempFilelistChecksumPath))
            {
                AttemptToDeleteTempFolder();
                return;
            }

            if (File.ReadAllText(tempFilelistChecksumPath) == checksum)
            {
                return;
            }

            AttemptToDeleteTempFolder();
        }

        private void AttemptToDeleteTempFolder()
        {
            var folderPath = Path.Combine(temporaryCachePath, TEMPORARY_DOWNLOAD_FOLDER);
            if (Directory.Exists(folderPath))
            {
                Directory.Delete(folderPath, true);
            }
        }

        string GetFileMD5Hash(string filePath)
        {
            return _getFileMD5HashFromFilePath(filePath, rootDirectory);
        }

        string GetTempFileMD5Hash(string filePath)
        {
            return _getFileMD5HashFromFilePath(filePath, tempDownloadFolder);
        }

        string GetStringMD5Hash(string input)
        {
            return _getFileMD5HashFromString(input);
        }

        /// <summary>
        /// Opens the file with FileShare.ReadWrite so it can be hashed while other handles hold it
        /// open; the result is 32 lowercase hex characters with no dashes.
        /// </summary>
        string _getFileMD5HashFromFilePath(string filePath, string root)
        {
            using (MD5 md5Hasher = MD5.Create())
            {
                using (var stream = new FileStream(Path.Combine(root, filePath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return BitConverter.ToString(md5Hasher.ComputeHash(stream)).Replace("-", "").ToLower();
                }
            }
        }

        /// <summary>
        /// Encoding.ASCII turns any non-ASCII character into '?', so the hash covers the text after
        /// that replacement.
        /// </summary>
        string _getFileMD5HashFromString(string input)
        {
            using (MD5 md5Hasher = MD5.Create())
            {
                byte[] data = md5Hasher.ComputeHash(Encoding.ASCII.GetBytes(input));
                return BitConverter.ToString(data).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// Accepts any line-ending style and drops empty lines, so index 0 is the first non-empty
        /// line.
        /// </summary>
        void AnalyzeDownloadedFileList(string fileListText, out string[] _files)
        {
            // convert files to a string array
            _files = fileListText.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
        }

        // download the filelist from the server
        void DownloadFileList(out string fileListText)
        {
            // Unlike dead.json, a failure here is rethrown; a WebException then reaches
            // CheckFiles' connection popup.
            AddMessage("Downloading server file md5 list " + serverFileListURL);
            DisplayStatusText(statusMessages.downloadingFileList);

            using (var wc = new WebClient())
            {
                wc.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");

                try
                {
                    fileListText = wc.DownloadString(serverFileListURL);
                }
                catch (Exception exception)
                {
                    AddMessage("failed to download server file list due to " + exception);
                    throw exception; // forward to display error message
                }
            }
        }

        /// <summary>
        /// Only stores the text; it is safe to call from the worker thread because Update copies it
        /// to the UI.
        /// </summary>
        public void DisplayStatusText(string message)
        {
            currentStatusMessage = message;
        }

        /// <summary>
        /// Called on the worker thread; the flag it sets is picked up by the next Update on the
        /// main thread.
        /// </summary>
        public void RequestPatcher()
        {
            AddMessage("Ready to install updates!");
            DisplayStatusText(statusMessages.updateDownloaded);
            needsToCloseAndOpenLauncher = true;
        }

        /// <summary>
        /// On Mac the patcher starts only when the install folder is writable. On Windows the batch
        /// text is written to the cache path, along with startgame.bat when admin rights are
        /// needed, and then run through cmd. Failures are only logged, and the game quits in every
        /// case.
        /// </summary>
        public void StartPatcherAndClose()
        {
            try
            {
                if (buildOperatingSystem == OperatingSystem.Mac)
                {
                    if (!MacCheckIfAdminRightsAreNeeded())
                    {
                        StartMacUpdaterWithoutAdminRights();
                    }
                }
                else if (buildOperatingSystem == OperatingSystem.Windows)
                {
                    var adminRightsNeeded = WindowsCheckIfAdminRightsAreNeeded();

                    // The patcher path is taken relative to the temporary cache, not the install
                    // folder, because that is where the batch text is written.
                    var updaterFullPath = Path.Combine(temporaryCachePath, patcherFullExe).Replace("\\", "/");
                    var startGameFilePath = Path.Combine(temporaryCachePath, "startgame.bat").Replace("\\", "/");
                    
                    // create new update file
                    CreateUpdateBatchFileToDisk(updaterFullPath, windowsBatchFileText.text);
                    
                    if (adminRightsNeeded)
                    {
                        CreateStartGameBatchFileToDisk(startGameFilePath);
                    }
                    
                    // launch the updater process
                    StartWindowsUpdateFileProcess(updaterFullPath, adminRightsNeeded);
                }
            }
            catch
            {
                AddMessage("Failed to open Patcher.");
            }

            CloseGame(); // assume the updater has launched and close the game
        }

        /// <summary>
        /// Runs the patcher directly, without a shell, so the quoted argument string is passed
        /// straight to it.
        /// </summary>
        private void StartMacUpdaterWithoutAdminRights()
        {
            var fakePatcherPath = Path.Combine(rootDirectory, patcherFullExe).Replace("\\", "/");

            var fakePatcherProcess = new Process();
            fakePatcherProcess.StartInfo.FileName = fakePatcherPath;
            fakePatcherProcess.StartInfo.UseShellExecute = false;
            fakePatcherProcess.StartInfo.WorkingDirectory = rootDirectory;

            /*
            Args: 
            [0]: Game Process Id
            [1]: Source Path (in external data storage)
            [2]: Destination Path
            [3]: Game To Launch After Updating
            [4]: Filelist MD5 Checksum
            */

            fakePatcherProcess.StartInfo.Arguments = string.Format("{0} \"{1}\" \"{2}\" \"{3}\" \"{4}\"", Process.GetCurrentProcess().Id, tempDownloadFolder, rootDirectory, gameFullExe, md5FileListTextChecksum);
            fakePatcherProcess.Start();
        }
        
        /// <summary>
        /// Builds an osascript command line of -e statements that store each argument in quoted
        /// form, join them into one shell command and run it through do shell script with
        /// administrator privileges, so the system password prompt shows commandTitle.
        /// </summary>
        private void StartMacUpdaterWithAdminRights()
        {
            var fakePatcherPath = Path.Combine(rootDirectory, patcherFullExe).Replace("\\", "/");
            var nameOfApp = Application.productName;

            string commandTitle = nameOfApp + " needs permission to update.";

            string[] commandSteps =
            {
                $"-e 'set GAMEPID to quoted form of \"{Process.GetCurrentProcess().Id}\"'",
                "-e 'set SRC to quoted form of \"" + tempDownloadFolder + "\"'",
                "-e 'set DEST to quoted form of \"" + rootDirectory + "\"'",
                "-e 'set GAMENAME to quoted form of \"" + gameFullExe + "\"'",
                "-e 'set MD5CHECKSUM to quoted form of \"" + md5FileListTextChecksum + "\"'",
                "-e 'set FAKEPATCHER to quoted form of \"" + fakePatcherPath + "\"'",
                "-e 'set COMMAND to ((FAKEPATCHER) & \" \" & (GAMEPID) & \" \" & (SRC) & \" \" & (DEST) & \" \" & (GAMENAME) & \" \" & (MD5CHECKSUM))'",
                "-e 'display dialog \"\" & (COMMAND) & \"\"'",
                "-e 'do shell script \"bash \" & (COMMAND) & \"\" with prompt \"" + commandTitle + "\" with administrator privileges'"
            };

            var finalCommand = "";
            foreach (var commandStep in commandSteps)
            {
                finalCommand += commandStep + " ";
            }

            var osaScriptProcess = new Process()
            {
                StartInfo =
                {
                    FileName = "osascript",
                    WorkingDirectory = rootDirectory,
                    Arguments = finalCommand
                }
            };
            osaScriptProcess.Start();
        }
        
        /// <summary>
        /// Tries to create and remove x.txt in the install folder; bash prints 0 on success and
        /// 9999 otherwise, and any first output line other than "0" means admin rights are needed.
        /// </summary>
        private bool MacCheckIfAdminRightsAreNeeded()
        {
            var permissionChecking = new Process()
            {
                StartInfo =
                    {
                        FileName = "/bin/bash",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        WorkingDirectory = rootDirectory,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = "-c \"if touch x.txt && rm -f x.txt; then echo 0; else echo 9999; fi\""
                    }
            };

            permissionChecking.Start();
            var successCode = permissionChecking.StandardOutput.ReadLine();

            permissionChecking.WaitForExit();
            return successCode.Trim() != "0"; // 0 being successful, thus if not 0 it needs admin rights
        }

        /// <summary>
        /// /v turns on delayed expansion, so !RNG! reads the random file name set earlier on the
        /// same line; if creating or deleting that file fails, the chain falls through to echo
        /// 9999.
        /// </summary>
        private bool WindowsCheckIfAdminRightsAreNeeded()
        {
            var permissionChecking = new Process()
            {
                StartInfo =
                    {
                        FileName = "cmd",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        WorkingDirectory = rootDirectory,
                        WindowStyle = ProcessWindowStyle.Hidden, 
                        Arguments = "/v /c set \"RNG=%random%-%random%-%random%-%random%-%random%.txt\" >NUL && copy /y /b NUL !RNG! >NUL && del /f /q !RNG! >NUL && echo 0 || echo 9999"
                    }
            };

            permissionChecking.Start();
            var successCode = permissionChecking.StandardOutput.ReadLine();
            
            permissionChecking.WaitForExit();
            return successCode.Trim() != "0"; // 0 being successful, thus if not 0 it needs admin rights
        }
        
        /// <summary>
        /// When admin rights are needed, the runas verb makes Windows ask for elevation; runas only
        /// works with UseShellExecute set to true.
        /// </summary>
        private void StartWindowsUpdateFileProcess(string updaterFullPath, bool adminRightsNeeded)
        {
            var currentProcessId = Process.GetCurrentProcess().Id;
            var temporaryPath = temporaryCachePath.Replace("\\", "/");
            var rootDirectoryForwardSlash = rootDirectory.Replace("\\", "/");
            
            var gameFullExeWindows = Path.Combine(rootDirectory, gameFullExe).Replace("\\", "/");

            var processToStart = new Process();
            processToStart.StartInfo.FileName = "cmd";
            processToStart.StartInfo.UseShellExecute = true;
            processToStart.StartInfo.WorkingDirectory = rootDirectory;
            processToStart.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            if (adminRightsNeeded)
            {
                processToStart.StartInfo.Verb = "runas";
            }

            // The extra outer quotes are for cmd /c, which strips one outer pair and leaves the
            // quoted updater path intact. Arguments follow in order: process id, staging folder,
            // install root, full game path, file list checksum, then 0 when admin rights were
            // needed and 9999 otherwise.
            processToStart.StartInfo.Arguments = string.Format("/c \"\"{0}\" {1} \"{2}\" \"{3}\" \"{4}\" \"{5}\" {6}\"", updaterFullPath, currentProcessId, temporaryPath, rootDirectoryForwardSlash, gameFullExeWindows, md5FileListTextChecksum, adminRightsNeeded ? 0 : 9999);
            processToStart.Start();
        }

        public void CloseGame()
        {
            Application.Quit();
        }

        private void CreateUpdateBatchFileToDisk(string batchFilePath, string batchFileText)
        {
            File.WriteAllText(batchFilePath, batchFileText);
        }
        
        private void CreateStartGameBatchFileToDisk(string startGameFilePath)
        {
            // Launches the game, then deletes itself through "%~f0". The empty "" title keeps
            // start from treating the quoted game path as a window title.
            var internalPath = rootDirectory.Replace("\\", "/");
         
            // if quote_path is not spaced unquoted->quoted, the start statement will get confused and won't start the game!
            var startGameFileText = $"@echo off\r\ncd \"{internalPath}\"\r\nstart \"\" \"{gameFullExe}\"\r\ndel /f /q \"%~f0\"";
            
            File.WriteAllText(startGameFilePath, startGameFileText);
        }

        /// <summary>
        /// Writes the lines gathered by MarkFileForDownload, one "permission:path" entry per line.
        /// </summary>
        private void CreatePermissionsFileToDisk(string filePath)
        {
            File.WriteAllText(filePath, permissionsList.ToString());
        }

        #region Download Game Files Only

        /// <summary>
        /// Downloads the file or reuses its staged copy, then verifies it; verification can call
        /// back into this method to download again.
        /// </summary>
        public void DownloadFile(string _fileName, string _serverMD5, bool checkIfExistsInTempFolder = false)
        {
            AddMessage("Starting Download for " + _fileName);

            AttemptToDownloadFile(_fileName, checkIfExistsInTempFolder);

            VerifyDownloadedFile(_fileName, _serverMD5);
        }

        /// <summary>
        /// On a mismatch the failure count rises and the file is downloaded again, this time
        /// without the cache check so it is overwritten. E.g. three mismatches in a row: 1 and 2
        /// each trigger a re-download, and 3 deletes the staged file, resets the count and throws.
        /// </summary>
        void VerifyDownloadedFile(string _fileName, string _serverMD5)
        {
            var mymd5 = GetTempFileMD5Hash(_fileName);

            AddMessage("[UPDATE] Newly downloaded mymd5: " + mymd5 + " serverMD5: " + _serverMD5);

            // if the MD5 hashes do not match
            if (downloadFailures < DOWNLOAD_FAILURE_LIMIT && mymd5 != _serverMD5)
            {
                downloadFailures += 1;
                if (downloadFailures >= DOWNLOAD_FAILURE_LIMIT)
                {
                    System.IO.File.Delete(Path.Combine(tempDownloadFolder, _fileName));
                    downloadFailures = 0;

                    throw new Exception("Too many download failures");
                }
                else
                {
                    DownloadFile(_fileName, _serverMD5);
                }
            }

            // if it gets here, it is alive and well and didn't crash
            // reset download failures
            downloadFailures = 0;
        }

        void AttemptToDownloadFile(string _fileName, bool checkIfExistsInTempFolder = false)
        {
            // The base URL is the list URL with "fileList.txt" removed; e.g. "base/fileList.txt"
            // and "Data/a.bin" give "base/Data/a.bin".
            var downloadServerPath = Path.Combine(serverFileListURL.Replace("fileList.txt", ""), _fileName).Replace("\\", "/");
            var localPath = Path.Combine(rootDirectory, _fileName).Replace("\\", "/");
            var localPathTemp = Path.Combine(tempDownloadFolder, _fileName).Replace("\\", "/");

            // Make sure the directory exists before trying to write to it
            try
            {
                // The parent folders are created under both the install root and the staging
                // folder, so that both the download and the later patch copy have somewhere to
                // write.
                var localDirectory = Path.GetDirectoryName(localPath).Replace("\\", "/");

                if (!Directory.Exists(localDirectory))
                {
                    Directory.CreateDirectory(localDirectory);
                }

                var tempDirectory = Path.GetDirectoryName(localPathTemp);

                // put it in tempDirectory
                if (!Directory.Exists(tempDirectory))
                {
                    Directory.CreateDirectory(tempDirectory);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }

            if (checkIfExistsInTempFolder)
            {
                AddMessage("File " + localPathTemp + " found in cache. Skipping to verification.");
                // A staged copy skips the download and goes straight to verification in
                // DownloadFile.
                if (File.Exists(localPathTemp))
                {
                    return;
                }
            }

            try
            {
                AddMessage("Downloading from " + downloadServerPath + " to " + localPathTemp);

                DownloadFileWC(new Uri(downloadServerPath), localPathTemp);
            }
            catch (Exception exception)
            {
                AddMessage("Failed to download file due to " + exception);
                throw exception;
            }
        }


        /// <summary>
        /// Turns WebClient's asynchronous download into a blocking call on the worker thread. The
        /// lock on waitSignal is held while the download starts, and waitSignal is passed as the
        /// user state, so HandleDownloadComplete cannot pulse until Monitor.Wait has released the
        /// lock and no signal is lost. A timeout surfaces as a WebException.
        /// </summary>
        public void DownloadFileWC(Uri uri, string destination)
        {
            using (WebClient client = new WebClient())
            {
                client.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");

                // save the current webclient download in a variable in case we need to kill it because we lost connection
                downloadWebClient = client;
                // Each download starts with a full timeout window and a clean error state.
                downloadTimeOutTimer = downloadTimeOutTime;
                downloadError = WebClientDownloadErrorCode.OK;

                client.DownloadProgressChanged += HandleDownloadProgress;
                client.DownloadFileCompleted += HandleDownloadComplete; // wait for download to finish

                try
                {
                    object waitSignal = new object();

                    lock (waitSignal)
                    {
                        AddMessage("Downloading from " + uri.ToString() + " to " + destination);
                        client.DownloadFileAsync(uri, destination, waitSignal);

                        // blocks the current thread until receives a notification
                        Monitor.Wait(waitSignal);
                    }

                    if (downloadError != WebClientDownloadErrorCode.OK)
                    {
                        throw new WebException("Timed Out!");
                    }
                }
                catch (Exception exception)
                {
                    AddMessage("Failed to download file due to " + exception);
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Clears the shared client and marks a timeout only when the download was cancelled after
        /// the timer ran out; it then wakes DownloadFileWC by pulsing the same object it is waiting
        /// on.
        /// </summary>
        public void HandleDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            lock (e.UserState)
            {
                AddMessage("Download complete, moving to next file");

                downloadWebClient = null;

                if (e.Cancelled)
                {
                    // give a 5 second grace period before invalidating the download completely
                    // this grace period occurs eitherway with a dropped connection because there's a timeout logged on packets being dropped

                    if (downloadTimeOutTimer <= 0.0f)
                    {
                        downloadError = WebClientDownloadErrorCode.TimedOut;
                    }
                }

                // unblocks the waiting thread
                Monitor.Pulse(e.UserState);
            }
        }

        /// <summary>
        /// Each progress report refills the timer, so only a stall counts as a timeout; e.g. with 5
        /// seconds, five seconds without progress cancels the download.
        /// </summary>
        public void HandleDownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            downloadTimeOutTimer = downloadTimeOutTime;
        }

        #endregion
    }
}

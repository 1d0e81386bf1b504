/*
 * Routes keyed string storage through pluggable modules registered by location name. Before the
 * first scene loads, Initialize reads the StorageModuleMetaData asset, creates each listed
 * IStorageHandlerModule by reflection and adds a persistent scene helper GameObject. Typed getters
 * and setters convert values to and from strings and forward them to the module named by a
 * LocationEventData, passing its data along. Each get, set, save, delete, export and HasKey call
 * throws unless a user is logged in, and its calls into modules are wrapped in try/catch so a
 * failing module yields a default value. The helper watches module dirty flags and saves a module
 * that stays dirty past a countdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace StorageInterface
{
    public abstract class Storage
    {
        /// <summary>
        /// Keyed by each module's LocationName; a LocationEventData.name must match one of these
        /// keys exactly for a data call to reach a module.
        /// </summary>
        static Dictionary<string, IStorageHandlerModule> modules = new Dictionary<string, IStorageHandlerModule>();
        /// <summary>
        /// Array snapshot of the registered modules, built on the first GetModules call and not
        /// rebuilt afterward.
        /// </summary>
        static IStorageHandlerModule[] cachedModules = null;
        /// <summary>
        /// Component added by Initialize; the auto-save properties read and write through it.
        /// </summary>
        static StorageInterfaceSceneHelper sceneHelper;
        /// <summary>
        /// Set once Initialize has run, so LazyInitialize calls Initialize at most once.
        /// </summary>
        static bool initialized = false;

        #region Modules
        private delegate void DirtyChangeEvent(IStorageHandlerModule module);
        /// <summary>
        /// Raised by DispatchDirtyEvent; each StorageInterfaceSceneHelper subscribes in Awake and
        /// unsubscribes in OnDestroy.
        /// </summary>
        private static event DirtyChangeEvent OnDirtyChangeOccurred;

        /// <summary>
        /// Unity calls this before the first scene loads, so modules exist before scene scripts can
        /// log in; LazyInitialize covers a login or logout that runs before this.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize()
        {
            // The asset must sit in a Resources folder under this name; if it is missing, no
            // modules are registered and the base helper is still created.
            StorageInterfaceMetadata metadataAsset = Resources.Load<StorageInterfaceMetadata>("StorageModuleMetaData");

            InitializeStorageModules(metadataAsset);
            initialized = true;

            string helperName = "Storage System Scene Helper";
            GameObject helperGameObject = new GameObject(helperName);
            var helperType = TryToGetSceneHelperType(metadataAsset);
            if (helperType == null) helperType = typeof(StorageInterfaceSceneHelper);
            // AddComponent runs the helper's Awake right away, which marks the object
            // DontDestroyOnLoad and subscribes it to dirty events.
            sceneHelper = (StorageInterfaceSceneHelper)helperGameObject.AddComponent(helperType);
        }

        /// <summary>
        /// Returns null both when no class name is configured and when the configured one cannot be
        /// used, so Initialize falls back to the base helper type.
        /// </summary>
        private static Type TryToGetSceneHelperType(StorageInterfaceMetadata metadata)
        {
            if (metadata != null && !string.IsNullOrWhiteSpace(metadata.sceneHelperClassName))
            {
                string typeName = metadata.sceneHelperClassName;
                // Type.GetType with a namespace-qualified name searches only the calling assembly
                // and the core library; a class elsewhere needs an assembly-qualified name.
                Type t = Type.GetType(typeName);
                if (t == null)
                {
                    Error("Class type \"" + typeName + "\" not found");
                    return null;
                }
                // The type must derive from StorageInterfaceSceneHelper because Initialize casts
                // the added component to it.
                if (!typeof(StorageInterfaceSceneHelper).IsAssignableFrom(t))
                {
                    Error("Class type \"" + typeName + "\" found, but not valid");
                    return null;
                }
                return t;
            }
            return null;
        }

        /// <summary>
        /// Each class name is resolved, created and initialized on its own, so a bad entry only
        /// drops that module and the loop moves on to the next one.
        /// </summary>
        private static void InitializeStorageModules(StorageInterfaceMetadata list)
        {
            if (list == null)
            {
                Error("Storage class list not found");
                return;
            }
            foreach (string moduleName in list.GetModuleClassNames())
            {
                Type t = Type.GetType(moduleName);
                if (t == null)
                {
                    Error("Class type \"" + moduleName + "\" not found");
                    continue;
                }
                if (!typeof(IStorageHandlerModule).IsAssignableFrom(t))
                {
                    Error("Class type \"" + moduleName + "\" found, but not valid");
                    continue;
                }
                IStorageHandlerModule m;
                try
                {
                    // CreateInstance needs a public parameterless constructor; a throw from it or
                    // from the module's Initialize lands in the catch below and the module is not
                    // registered.
                    m = (IStorageHandlerModule)Activator.CreateInstance(t);
                    m.Initialize();
                } 
                catch
                {
                    Error("Module of class \"" + moduleName + "\" failed to load. Aborting module initialization.");
                    continue;
                }
                // A module that reports an already registered LocationName is skipped, and the
                // remaining modules are still loaded.
                if (modules.ContainsKey(m.LocationName))
                {
                    Error("Module of class \"" + moduleName + "\" uses duplicate location name \"" + m.LocationName + "\". Skipped.");
                    continue;
                }
                // modules.Count after Add gives the 1-based number in the log; for example the
                // second module registered logs #2.
                modules.Add(m.LocationName, m);
                Log(string.Format("Initialization Complete. Found storage handler #{0}: {1}", modules.Count, m.LocationName));
            }
        }
        #endregion

        #region Other Utilities
        private static void LazyInitialize()
        {
            if (!initialized) Initialize();
        }

        /// <summary>
        /// Guard run at the top of each data method before its try block, so the thrown exception
        /// reaches the caller instead of being caught.
        /// </summary>
        private static void NotLoggedInHandler()
        {
            if (IsLoggedIn) return;
            throw new Exception("[Storage Interface] Storage Access denied. Please log in.");
        }

        private static IStorageHandlerModule[] GetModules()
        {
            if (cachedModules == null)
            {
                cachedModules = modules.Values.ToArray();
            }
            return cachedModules;
        }

        private static bool TryGetModule(string moduleName, out IStorageHandlerModule module)
        {
            return modules.TryGetValue(moduleName, out module);
        }
        #endregion

        #region Login, Logout, and User Management
        public static string CurrentUserID { get; private set; }
        /// <summary>
        /// Set by LoginUser and cleared by LogoutUser; only this class can change them.
        /// </summary>
        public static bool IsLoggedIn { get; private set; }

        /// <summary>
        /// IsLoggedIn is set before the module loop, so when any module throws, LogoutUser sees a
        /// logged-in state and logs out every module, including ones not yet logged in, then clears
        /// the user.
        /// </summary>
        public static void LoginUser(string userID = "")
        {
            LazyInitialize();
            // userID must not be null, since CleanupUserID calls Trim on it.
            userID = CleanupUserID(userID);
            if (userID == string.Empty)
            {
                Error("Missing login ID!");
                return;
            }
            // A second login is refused even for a different ID; callers must call LogoutUser
            // first.
            if (IsLoggedIn)
            {
                Warn("Already logged in as " + CurrentUserID);
                return;
            }
            CurrentUserID = userID;
            IsLoggedIn = true;

            foreach (var module in GetModules())
            {
                try { module.LoginUser(userID); } 
                catch (Exception e) { Error(e.Message); LogoutUser(); return; }
            }
            Log("Logged into user account \"" + userID + "\"!");
        }

        /// <summary>
        /// A module's logout failure is reported on its own and does not stop the other modules or
        /// the reset of CurrentUserID and IsLoggedIn.
        /// </summary>
        public static void LogoutUser()
        {
            LazyInitialize();
            if (!IsLoggedIn)
            {
                Warn("Already logged out");
                return;
            }
            foreach (var module in GetModules())
            {
                try { module.LogoutUser(); } 
                catch (Exception e) { Error(e.Message); }
            }
            CurrentUserID = string.Empty;
            IsLoggedIn = false;
            Log("Logged out!");
        }

        /// <summary>
        /// Trims, then strips every character other than ASCII letters, digits, whitespace,
        /// underscore and hyphen. Example: "  user.one! " becomes "userone", while "user one" keeps
        /// its inner space. Any change, even trimming alone, triggers the warning.
        /// </summary>
        private static string CleanupUserID(string dirtyUserID)
        {
            string userID = Regex.Replace(dirtyUserID.Trim(), @"[^a-zA-Z0-9\s_-]", "", RegexOptions.Compiled);
            if (userID != dirtyUserID)
            {
                Warn("ID " + dirtyUserID + " modified to " + userID);
            }
            return userID;
        }

        public abstract void DeleteUser(string userID);
        #endregion

        public abstract void LoadAutoBackupData();

        public abstract void SendMessageToModule(LocationEventData location);

        public abstract void EncryptDataOnDisk();

        #region Data Get
        /// <summary>
        /// Returns the module's value, or defaultValue when the location is unknown or the module
        /// throws. location must not be null because location.name is read directly.
        /// </summary>
        public static string GetRaw(string key, LocationEventData location, string defaultValue = null)
        {
            NotLoggedInHandler();
            if (TryGetModule(location.name, out IStorageHandlerModule module))
            {
                try { return module.Get(key, defaultValue, location.data); } 
                catch (Exception e) { Error(e.Message); }
            }
            Error("Key " + key + " not found at location " + location.name + ". Using default value " + defaultValue);
            return defaultValue;
        }

        /// <summary>
        /// Writes the same value to every listed location; an unknown location or failing module is
        /// skipped and the rest are still written. With no locations nothing is stored.
        /// </summary>
        public static void SetRaw(string key, string value, params LocationEventData[] locations)
        {
            NotLoggedInHandler();
            foreach (var location in locations)
            {
                if (TryGetModule(location.name, out IStorageHandlerModule module))
                {
                    try { module.Set(key, value, location.data); } 
                    catch (Exception e) { Error(e.Message); }
                }
                else
                {
                    Error(string.Format("Location {0} not found. Value not saved.", location));
                }
            }
        }

        /// <summary>
        /// GetRaw is called without a default, so a missing key comes back null and maps to
        /// defaultValue here; stored text that is not an integer makes int.Parse throw to the
        /// caller.
        /// </summary>
        public static int GetInt(string key, LocationEventData location, int defaultValue = 0)
        {
            string value = GetRaw(key, location);
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            return int.Parse(value);
        }

        /// <summary>
        /// Same pattern as GetInt; float.Parse throws on text that is not a number.
        /// </summary>
        public static float GetFloat(string key, LocationEventData location, float defaultValue = 0.0f)
        {
            string value = GetRaw(key, location);
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            return float.Parse(value);
        }

        public static string GetString(string key, LocationEventData location, string defaultValue = null)
        {
            string value = GetRaw(key, location);
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            return value;
        }

        /// <summary>
        /// Pairs with SetBytes, which stores Base64 text; other stored text makes FromBase64String
        /// throw.
        /// </summary>
        public static byte[] GetBytes(string key, LocationEventData location, byte[] defaultValue = null)
        {
            string value = GetRaw(key, location);
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            return Convert.FromBase64String(value);
        }

        /// <summary>
        /// The only getter with an optional location, defaulting to LocationEventData.PLAYER_PREFS.
        /// Any stored text other than "0" reads as true, matching the "1" and "0" that SetBool
        /// writes.
        /// </summary>
        public static bool GetBool(string key, LocationEventData location = null, bool defaultValue = false)
        {
            string value = GetRaw(key, location ?? LocationEventData.PLAYER_PREFS);
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            return value != "0";
        }

        /// <summary>
        /// Reads the JSON text written by SetStringStringDictionary and turns it back into a
        /// dictionary through JSONUtils.
        /// </summary>
        public static Dictionary<string, string> GetStringStringDictionary(string key, LocationEventData location, Dictionary<string, string> defaultValue = null)
        {
            string value = GetRaw(key, location);
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            return JSONUtils.FromJSON(value);
        }

        public static void SetInt(string key, int value, params LocationEventData[] locations) 
            => SetRaw(key, value.ToString(), locations);

        public static void SetFloat(string key, float value, params LocationEventData[] locations) 
            => SetRaw(key, value.ToString(), locations);

        public static void SetString(string key, string value, params LocationEventData[] locations) 
            => SetRaw(key, value, locations);

        /// <summary>
        /// Bytes are stored as Base64 text because modules hold strings; a null array makes
        /// Convert.ToBase64String throw before anything is written.
        /// </summary>
        public static void SetBytes(string key, byte[] value, params LocationEventData[] locations) 
            => SetRaw(key, Convert.ToBase64String(value), locations);

        public static void SetBool(string key, bool value, params LocationEventData[] locations) 
            => SetRaw(key, (value ? "1" : "0"), locations);

        public static void SetStringStringDictionary(string key, Dictionary<string, string> value, params LocationEventData[] locations) 
            => SetRaw(key, JSONUtils.ToJSON(value), locations);
        #endregion

        #region Data Save/Delete

        /// <summary>
        /// Saves only the listed locations, passing each location's data to its module; SaveAll
        /// instead saves every registered module with null data.
        /// </summary>
        public static void Save(params LocationEventData[] locations)
        {
            NotLoggedInHandler();
            foreach (LocationEventData location in locations)
            {
                if (TryGetModule(location.name, out IStorageHandlerModule module))
                {
                    try { module.Save(location.data); } 
                    catch (Exception e) { Error(e.Message); }
                }
                else
                {
                    Error(string.Format("Location {0} not found. Save cancelled for this module.", location));
                }
            }
        }

        public static void SaveAll()
        {
            NotLoggedInHandler();
            foreach (var module in GetModules()) 
            { 
                try { module.Save(null); }
                catch (Exception e) { Error(e.Message); }
            }
        }

        /// <summary>
        /// Deletes specified keys at a target storage location.
        /// </summary>
        /// <param name="location">The source location of the keys to delete</param>
        /// <param name="keys">The list of key to delete. If empty, all keys will be deleted.</param>
        public static void DeleteKeys(LocationEventData location, params string[] keys)
        {
            NotLoggedInHandler();
            if (TryGetModule(location.name, out IStorageHandlerModule module))
            {
                try { module.DeleteKeys(keys, location.data); }
                catch (Exception e) { Error(e.Message); }
            }
            else
            {
                // The second placeholder adds "s" when specific keys were given, so the message
                // reads "Deletions cancelled" rather than "Deletion cancelled".
                Error(string.Format("Location {0} not found. Deletion{1} cancelled.", location, keys.Length == 0 ? "" : "s"));
            }
        }

        /// <summary>
        /// Deletes all the data at the given location.
        /// </summary>
        /// <param name="location">The source location of the keys to delete</param>
        public static void DeleteAll(LocationEventData location)
        {
            NotLoggedInHandler();
            if (TryGetModule(location.name, out IStorageHandlerModule module))
            {
                try { module.DeleteAll(location.data); }
                catch (Exception e) { Error(e.Message); }
            }
            else
            {
                Error(string.Format("Location {0} not found. DeleteAll cancelled.", location));
            }
        }

        public static void DeleteKey(LocationEventData location, string key)
        {
            NotLoggedInHandler();
            if (TryGetModule(location.name, out IStorageHandlerModule module))
            {
                try { module.DeleteKey(key, location.data); }
                catch (Exception e) { Error(e.Message); }
            }
            else
            {
                Error(string.Format("Location {0} not found. Deletion cancelled.", location));
            }
        }

        /// <summary>
        /// Both export methods return the module's text, or an empty string when the location is
        /// unknown or the module throws.
        /// </summary>
        public static string ExportDataFrom(LocationEventData location, params string[] keys)
        {
            NotLoggedInHandler();
            if (TryGetModule(location.name, out IStorageHandlerModule module))
            {
                try { return module.ExportData(keys, location.data); }
                catch (Exception e) { Error(e.Message); }
            }
            Error(string.Format("Location {0} not found. Export could not be completed.", location));
            return string.Empty;
        }

        public static string ExportAllDataFrom(LocationEventData location)
        {
            NotLoggedInHandler();
            if (TryGetModule(location.name, out IStorageHandlerModule module))
            {
                try { return module.ExportAllData(location.data); }
                catch (Exception e) { Error(e.Message); }
            }
            Error(string.Format("Location {0} not found. ExportAll could not be completed.", location));
            return string.Empty;
        }
        #endregion

        #region Dirty Management
        /// <summary>
        /// True as soon as one module reports dirty; a module whose IsDirty throws counts as clean.
        /// Unlike the data methods, this needs no login.
        /// </summary>
        public static bool IsStorageDirty
        {
            get
            {
                foreach (var module in GetModules())
                {
                    try { if (module.IsDirty) return true; }
                    catch (Exception e) { Error(e.Message); }
                }
                return false;
            }
        }

        /// <summary>
        /// Both auto-save properties forward to the scene helper; without one the getters return
        /// false and -1 and the setters change nothing.
        /// </summary>
        public static bool AutoSaveEnable
        { 
            get 
            {
                if (sceneHelper != null) return sceneHelper.EnableDirtyChangeTracking;
                Error("Missing Scene Helper");
                return false;
            }
            set
            {
                if (sceneHelper != null) sceneHelper.EnableDirtyChangeTracking = value;
                else Error("Missing Scene Helper");
            }
        }

        public static float AutoSaveWaitTimeInSeconds
        {
            get
            {
                if (sceneHelper != null) return sceneHelper.countdownInSeconds;
                Error("Missing Scene Helper");
                return -1;
            }
            set
            {
                if (sceneHelper != null) sceneHelper.countdownInSeconds = value;
                else Error("Missing Scene Helper");
            }
        }

        // Allow the storage modules to dispatch a dirty event that can be consumed by the scene helper.
        public static void DispatchDirtyEvent(IStorageHandlerModule module)
        {
            // A throw from any subscriber is caught here so the module that dispatched the event
            // keeps running.
            try { OnDirtyChangeOccurred?.Invoke(module); }
            catch (Exception e) { Error(e.Message); }
        }

        /// <summary>
        /// Created by Initialize, or replaced by a subclass named in the metadata. It counts the
        /// seconds each module has stayed dirty and saves the module once the count passes
        /// countdownInSeconds.
        /// </summary>
        public class StorageInterfaceSceneHelper : MonoBehaviour
        {
            public bool EnableDirtyChangeTracking = true;
            public float countdownInSeconds = 5.0f;

            /// <summary>
            /// Holds only modules currently seen as dirty; an entry is added when Update first sees
            /// the module dirty and removed once it reports clean.
            /// </summary>
            protected Dictionary<IStorageHandlerModule, float> moduleDirtyTracker = new Dictionary<IStorageHandlerModule, float>();

            /// <summary>
            /// Subclasses overriding Awake or OnDestroy should call the base method, otherwise the
            /// object is not kept across scenes or the event subscription is not added or removed.
            /// </summary>
            public virtual void Awake()
            {
                DontDestroyOnLoad(gameObject);
                OnDirtyChangeOccurred += DetectedDirtyChange;
            }

            public virtual void OnDestroy()
            {
                OnDirtyChangeOccurred -= DetectedDirtyChange;
            }

            /// <summary>
            /// Resets the timer only for modules already tracked, so repeated writes push the
            /// auto-save back; an untracked module starts its countdown in the next Update instead.
            /// </summary>
            protected void DetectedDirtyChange(IStorageHandlerModule module)
            {
                if (module != null)
                {
                    if (moduleDirtyTracker.ContainsKey(module))
                    {
                        moduleDirtyTracker[module] = 0.0f;
                        Log(module.LocationName + " Module has become dirty again. Resetting countdown.");
                    }
                }
            }

            /// <summary>
            /// Adds unscaled time, so a game paused with time scale 0 still counts down. Example
            /// with countdownInSeconds 5: a module first seen dirty starts at 0, and the first
            /// frame where its total exceeds 5 calls Save(null); the entry is dropped only when a
            /// later frame finds it clean.
            /// </summary>
            public virtual void Update()
            {
                var modules = GetModules();
                foreach (var module in modules)
                {
                    if (module.IsDirty)
                    {
                        if (moduleDirtyTracker.ContainsKey(module))
                        {
                            moduleDirtyTracker[module] += Time.unscaledDeltaTime;
                            if (moduleDirtyTracker[module] > countdownInSeconds)
                            {
                                Log(module.LocationName + " Module has been dirty for long enough. Auto-saving.");
                                module.Save(null);
                            }
                        }
                        else
                        {
                            Log(module.LocationName + " Module is dirty. Starting "+ countdownInSeconds.ToString("F0") + " second countdown.");
                            moduleDirtyTracker[module] = 0.0f;
                        }
                    } else
                    {
                        if (moduleDirtyTracker.ContainsKey(module))
                        {
                            Log(module.LocationName + " Module is clean. Removed from tracking.");
                            moduleDirtyTracker.Remove(module);
                        }
                    }
                }
            }

            /// <summary>
            /// On quit, saves every module, but only when at least one reports dirty.
            /// </summary>
            public virtual void OnApplicationQuit()
            {
                if (IsStorageDirty)
                {
                    SaveAll();
                }
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Checks if a key is present in a given storage module.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <param name="location">The module location at which the key should be examined to see if it exists.</param>
        /// <returns>True if the key is found, false otherwise.</returns>
        public static bool HasKey(string key, LocationEventData location)
        {
            // An unknown location and a module exception both give false, so false does not tell a
            // missing key from a failed lookup.
            NotLoggedInHandler();
            if (TryGetModule(location.name, out IStorageHandlerModule module))
            {
                try { return module.HasKey(key, location.data); }
                catch (Exception e) { Error(e.Message); }
            }
            Error(string.Format("Location {0} not found. Assuming false", location));
            return false;
        }
        #endregion

        #region Logging
        static void Log(string message)
        {
        }

        static void Warn(string message)
        {
        }

        static void Error(string message)
        {
        }
        #endregion
    }
}

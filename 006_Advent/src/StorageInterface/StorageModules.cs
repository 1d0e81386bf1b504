/*
 * Key-value storage modules for the Storage interface. The shared base holds the logged-in user's
 * keys in a dictionary and logs each Set, and each delete that removes a key, as a Change. On Save
 * it hands the whole dictionary to the subclass's Write and clears the log. LoginUser must come
 * before Get, Set, HasKey, the deletes and the data exports, which throw otherwise. The three
 * subclasses differ only in where a user's dictionary lives: one PlayerPrefs string, one JSON file
 * per user, or a static in-memory table that is copied in and out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace StorageInterface
{
    /// <summary>
    /// A storage module that keeps the logged-in user's keys in memory and records every change
    /// since the last save, so it can report itself dirty and export or import unsaved changes.
    /// Subclasses decide where a user's data is read from and written to.
    /// </summary>
    public abstract class KeyValueStorageModule : IStorageHandlerModule
    {
        /// <summary>
        /// One logged edit. value stays null for DELETE.
        /// </summary>
        [Serializable]
        public class Change
        {
            public ChangeOpCode op;
            public string key;
            public string value;
        }

        /// <summary>
        /// JsonUtility cannot serialize a bare array at the top level, so the changes are wrapped
        /// in an object.
        /// </summary>
        [Serializable]
        class ChangeList
        {
            public Change[] changes;
        }

        /// <summary>
        /// Holds only the current user's keys, and is replaced rather than cleared on login and
        /// logout.
        /// </summary>
        protected Dictionary<string, string> values = new Dictionary<string, string>();
        /// <summary>
        /// Gains one entry per Set, even when the value is unchanged, and one per delete that
        /// removed a key. It is cleared on Save, login, logout and Initialize.
        /// </summary>
        protected List<Change> unsavedChanges = new List<Change>();
        protected string userID;

        public abstract string LocationName { get; }
        public bool IsDirty => unsavedChanges.Count > 0;

        /// <summary>Returns the saved data of the user, or null when there is none.</summary>
        protected abstract Dictionary<string, string> Read(string user);
        protected abstract void Write(string user, Dictionary<string, string> data);

        public virtual void Initialize()
        {
            values.Clear();
            unsavedChanges.Clear();
        }

        /// <summary>
        /// Any non-null id, the default included, counts as logged in for RequireUser. The previous
        /// user's unsaved changes are dropped without being written.
        /// </summary>
        public void LoginUser(string userID = "")
        {
            this.userID = userID;
            // Read gives null when the user has nothing saved, and that starts an empty
            // dictionary.
            values = Read(userID) ?? new Dictionary<string, string>();
            unsavedChanges.Clear();
        }

        public void LogoutUser()
        {
            userID = null;
            values = new Dictionary<string, string>();
            unsavedChanges.Clear();
        }

        public void HandleMessage(object eventData)
        {
            Debug.Log("[Storage " + LocationName + "] message " + eventData);
        }

        /// <summary>
        /// Only a null userID fails. Save checks for a user itself and returns quietly instead of
        /// throwing.
        /// </summary>
        void RequireUser()
        {
            if (userID == null) throw new Exception("[Storage " + LocationName + "] no user logged in");
        }

        public string Get(string key, string defaultValue = null, object eventData = null)
        {
            RequireUser();
            return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public void Set(string key, string value, object eventData = null)
        {
            RequireUser();
            values[key] = value;
            unsavedChanges.Add(new Change { op = ChangeOpCode.SET, key = key, value = value });
            // Set dispatches the dirty event every time it is called. Deletes log a change but
            // dispatch nothing.
            Storage.DispatchDirtyEvent(this);
        }

        public bool HasKey(string key, object eventData = null)
        {
            RequireUser();
            return values.ContainsKey(key);
        }

        public void DeleteKeys(string[] keys, object eventData = null)
        {
            RequireUser();
            // No keys means every key, as Storage.DeleteKeys documents.
            if (keys == null || keys.Length == 0) keys = values.Keys.ToArray();
            // Keys were copied with ToArray above, so removing them inside the loop does not alter
            // the dictionary being enumerated.
            foreach (string key in keys) DeleteKey(key, eventData);
        }

        public void DeleteKey(string key, object eventData = null)
        {
            RequireUser();
            // Deleting a key that is not stored logs nothing, so it does not make the module
            // dirty.
            if (values.Remove(key))
            {
                unsavedChanges.Add(new Change { op = ChangeOpCode.DELETE, key = key });
            }
        }

        public void DeleteAll(object eventData = null) => DeleteKeys(null, eventData);

        public void Save(object eventData = null)
        {
            // With no user, nothing is written and the change log is kept.
            if (userID == null) return;
            Write(userID, values);
            unsavedChanges.Clear();
        }

        public string ExportData(string[] keys, object eventData = null)
        {
            RequireUser();
            // A requested key with no stored value is simply absent. For example, keys {"a","z"}
            // with only "a" stored export one pair.
            return JSONUtils.ToJSON(values.Where(pair => keys.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value));
        }

        public string ExportAllData(object eventData = null)
        {
            RequireUser();
            return JSONUtils.ToJSON(values);
        }

        public string ExportUnsavedChanges()
        {
            // Written with JsonUtility in the ChangeList shape that ImportUnsavedChanges reads
            // back. No logged-in user is needed.
            return JsonUtility.ToJson(new ChangeList { changes = unsavedChanges.ToArray() });
        }

        public void ImportUnsavedChanges(string changes)
        {
            ChangeList list = JsonUtility.FromJson<ChangeList>(changes);
            // Input that yields no changes array is ignored.
            if (list?.changes == null) return;
            // Replays the changes in logged order through Set and DeleteKey, so each one is logged
            // again as unsaved and needs a logged-in user. Any op other than SET is applied as a
            // delete.
            foreach (Change change in list.changes)
            {
                if (change.op == ChangeOpCode.SET) Set(change.key, change.value);
                else DeleteKey(change.key);
            }
        }
    }

    /// <summary>
    /// Keeps each user's keys in one PlayerPrefs entry.
    /// </summary>
    public class PlayerPrefsStorageModule : KeyValueStorageModule
    {
        const string PREFIX = "StorageInterface_";
        public override string LocationName => "PlayerPrefs";

        protected override Dictionary<string, string> Read(string user)
        {
            string json = PlayerPrefs.GetString(PREFIX + user, "");
            // A missing or empty entry counts as no saved data.
            return string.IsNullOrEmpty(json) ? null : JSONUtils.FromJSON(json);
        }

        protected override void Write(string user, Dictionary<string, string> data)
        {
            PlayerPrefs.SetString(PREFIX + user, JSONUtils.ToJSON(data));
            // Flushes PlayerPrefs to disk right after each user write.
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Keeps each user's keys in a JSON file under persistentDataPath/Storage.
    /// </summary>
    public class DiskStorageModule : KeyValueStorageModule
    {
        public override string LocationName => "Disk";

        static string PathFor(string user) => Path.Combine(Application.persistentDataPath, "Storage", user + ".json");

        protected override Dictionary<string, string> Read(string user)
        {
            string path = PathFor(user);
            return File.Exists(path) ? JSONUtils.FromJSON(File.ReadAllText(path)) : null;
        }

        protected override void Write(string user, Dictionary<string, string> data)
        {
            // Creates the Storage folder the first time a user is written.
            Directory.CreateDirectory(Path.GetDirectoryName(PathFor(user)));
            File.WriteAllText(PathFor(user), JSONUtils.ToJSON(data));
        }
    }

    /// <summary>
    /// Keeps each user's keys in memory for as long as the app runs; nothing reaches the disk.
    /// </summary>
    public class SessionStorageModule : KeyValueStorageModule
    {
        /// <summary>
        /// Static, so every instance shares it for as long as the app runs.
        /// </summary>
        static readonly Dictionary<string, Dictionary<string, string>> session = new Dictionary<string, Dictionary<string, string>>();
        public override string LocationName => "SessionStorage";

        /// <summary>
        /// Copies on the way out and on the way in, so edits to a module's values leave the session
        /// entry unchanged until the next Write.
        /// </summary>
        protected override Dictionary<string, string> Read(string user)
            => session.TryGetValue(user, out var data) ? new Dictionary<string, string>(data) : null;

        protected override void Write(string user, Dictionary<string, string> data)
            => session[user] = new Dictionary<string, string>(data);
    }
}

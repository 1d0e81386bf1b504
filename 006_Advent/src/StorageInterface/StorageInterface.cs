using UnityEngine;

namespace StorageInterface
{
    /// <summary>
    /// Kind of change recorded for a key; SET is 0 and DELETE is 1.
    /// </summary>
    public enum ChangeOpCode
    {
        SET = 0,
        DELETE = 1,

    }

    /// <summary>
    /// One storage backend that the wrapper registers and routes login, key/value and export calls
    /// to.
    /// </summary>
    public interface IStorageHandlerModule
    {
        // Return the name of this storage location, only one instance of each type of module allowed? Could allow multiple named modules if needed, the same types of modules
        public string LocationName { get; }

        // Called when the wrapper registers the modules and installs itself, This could be initializing network connections or loading cached values
        void Initialize();

        // Has this module changed any data since the last import or handle login event?
        // Driving UI based on this flag is inefficient, since many things cause this flag to be set, mainly only useful for league flush for setting profile as dirty when user data changes in another location.
        public bool IsDirty { get; }

        /// <summary>
        /// Unsaved changes are exported as a string and passed back to ImportUnsavedChanges.
        /// </summary>
        public string ExportUnsavedChanges();
        public void ImportUnsavedChanges( string changes );

        // Wrapper requests that the module replace all it's data with subset of server data specific to userID; Sent after login, May be after a logout event, 1-2nd time on login, 2nd time (create account), 3rd on login after league created
        public void LoginUser( string userID = "" );

        // Wrapper is requesting that the module ignore all further events until login occurs
        public void LogoutUser();

        // Wrapper sends all events not already handled by wrapper, the module may observe these events and handle any custom commands handled specific to that module (like GuestNABModule can process a /guestlogout command)
        public void HandleMessage( object eventData );

        // Wrapper requests a value for a key
        public string Get( string key, string defaultValue = null, object eventData = null );

        // Wrapper specifies a key value pair
        public void Set( string key, string value, object eventData = null );
        /// <summary>
        /// Asks whether the module holds a value for the key.
        /// </summary>
        public bool HasKey( string key, object eventData = null );

        // Wrapper specifies deleting a list of keys
        public void DeleteKeys( string[] keys, object eventData = null );
        // Wrapper specifies deleting a specific key value pair
        public void DeleteKey( string key, object eventData = null );

        // Wrapper requests that the module drop all data
        public void DeleteAll( object eventData = null );

        // wrapper requests save
        public void Save( object eventData = null );

        // Return a string containing all of the keys
        public string ExportData( string[] keys, object eventData = null );
        /// <summary>
        /// Exports every key, unlike ExportData, which takes a list.
        /// </summary>
        public string ExportAllData( object eventData = null );

    }

}

namespace StorageInterface
{
    /// <summary>
    /// Names the storage location (the module's LocationName) that a Storage call is routed to,
    /// with optional data handed on to that module. A plain string or a (name, data) pair
    /// converts to it.
    /// </summary>
    public class LocationEventData
    {
        public static readonly LocationEventData DISK = "Disk";
        public static readonly LocationEventData PLAYER_PREFS = "PlayerPrefs";

        public string name;
        public object data;

        public static implicit operator LocationEventData(string name) => new LocationEventData { name = name };

        public static implicit operator LocationEventData((string name, object data) location)
            => new LocationEventData { name = location.name, data = location.data };

        public override string ToString() => name;
    }
}

using UnityEngine;

/// <summary>
/// Hands out pooled level objects by name, with random substitutes and an ERROR pool as the
/// fallback.
/// </summary>
public class LevelObjectManager : MonoBehaviour
{
    #region Pool Entry Definition
    // Define how a pool is serialized in the Inspector
    [System.Serializable]
    public class PoolEntry
    {
        public string name;
        public LevelObjectPool pool;
        public float weight;
    }
    #endregion

    #region Substitution Definition
    // Define how a substition is serialized in the Inspector
    [System.Serializable]
    public class PoolSubstitution
    {
        public string[] names;
        /// <summary>
        /// All names and keys are uppercased in Awake, so lookups are case-insensitive.
        /// </summary>
        public string[] subtituteKeys;
    }
    #endregion

    #region Variables
    // The Transform to store the pooled level scroller objects under
    public Transform storageTransform;

    public Vector3 spawnOffset;


    // The pools that can be accessed by name
    public PoolEntry[] poolEntries;

    // The level designer
    public LevelDesigner levelDesigner;

    // The level scroller object pool
    public LevelObjectPool levelScrollerPool;

    // The searchable pool substitutions
    public PoolSubstitution[] poolSubstitutions;

    [Header("Debug Fields")]
    [Tooltip("This is used only in the editor where level scrollers are not needed")]
    public bool levelEditorMode = false;
    #endregion

    #region Unity Lifecycle Methods
    // Awake is called on object instantiation
    void Awake()
    {
        // Initialize the level designer
        if (!levelDesigner) levelDesigner = GetComponent<LevelDesigner>();

        // Initialize the object pools
        foreach (var entry in poolEntries)
        {
            // Convert the names to uppercase
            entry.name = entry.name.ToUpperInvariant();

            // Set up each pool
            entry.pool.storageTransform = storageTransform;
            // Each pool is filled up front so the first spawns do not instantiate during play.
            entry.pool.FillPoolWithInitialObjects();
        }

        // Set up pool substitutions
        foreach (var sub in poolSubstitutions)
        {
            // Substitution names are uppercased to match the uppercased lookup name.
            for (int i = 0; i < sub.names.Length; i++)
            {
                sub.names[i] = sub.names[i].ToUpperInvariant();
            }
            for (int i = 0; i < sub.subtituteKeys.Length; i++)
            {
                sub.subtituteKeys[i] = sub.subtituteKeys[i].ToUpperInvariant();
            }
        }

        // Verify that the error entry exists
        GetPoolEntryByName("ERROR");
    }

    // Start is called on the first frame
    void Start()
    {
        // Initialize the level scroller pool (Skip this in the level editor)
        if (!levelEditorMode)
        {
            // Level scrollers are built at runtime from an empty template rather than assigned in
            // the Inspector.
            levelScrollerPool = new LevelObjectPool();
            levelScrollerPool.storageTransform = SkiGameController.instance.gameObject.transform.parent;
            levelScrollerPool.template = new GameObject("Level Scroller", typeof(PoolableEmpty));
            levelScrollerPool.template.transform.parent = storageTransform;
            levelScrollerPool.FillPoolWithInitialObjects();
        }
    }
    #endregion

    #region Object Pool Methods
    /// <summary>
    /// Lookup order: exact name, then a random substitute, then the ERROR entry, and null if there
    /// is no ERROR entry either.
    /// </summary>
    public PoolEntry GetPoolEntryByName(string name)
    {
        // Convert names to uppercase
        if (!IsNameUpper(name)) name = name.ToUpperInvariant();

        // Keep track of the error pool entry
        PoolEntry errPoolEntry = null;


        // Search for the name
        foreach (var e in poolEntries)
        {
            // Make sure we know where the error pool entry is
            if (e.name == "ERROR")
            {
                // Keeps the ERROR entry while scanning so no second pass is needed if the name
                // misses.
                errPoolEntry = e;
            }

            // Check if the name is equal
            if (e.name == name)
            {
                // Return the associated pool
                return e;
            }
        }


        // The pool was not found...

        // First, check for a substitution
        string subName;
        // A substitute key is only tried after the exact name misses, so an existing pool always
        // wins over its substitution.
        if (IsNameMarkedForSubstitution(name, out subName))
        {
            // Search for the substition name
            foreach (var e in poolEntries)
            {
                // Check if the name is equal
                if (e.name == subName)
                {
                    // Return the associated pool
                    return e;
                }
            }
        }


        // The pool wasn't there?

        // Return the error pool entry if it exists
        if (errPoolEntry != null)
        {
            return errPoolEntry;
        }

        // The error pool entry wasn't there?
        // return null
        return null;
    }
    #endregion

    #region Unused Unity Messages
    void Update()
    {
        
    }
    #endregion

    #region Helper Functions
    /// <summary>
    /// Reverse lookup by reference; returns null for a pool not in the entries.
    /// </summary>
    public string GetNameFromPool(LevelObjectPool pool)
    {
        // Loop through each entry, checking if the pools match
        foreach (var entry in poolEntries)
        {
            if (entry.pool == pool)
            {
                return entry.name;
            }
        }

        // Not found
        return null;
    }
    // Check if an object name needs to be substituted
    // OUT the name that it needs to be replaced with
    bool IsNameMarkedForSubstitution(string oldName, out string substituteKey)
    {
        // Loop through each substitution
        foreach (var sub in poolSubstitutions)
        {
            // Check the names to see if they match
            foreach (var name in sub.names)
            {
                if (name == oldName)
                {
                    // This name is marked for substitution...

                    // Pick a random substitution key
                    substituteKey = sub.subtituteKeys[Random.Range(0, sub.subtituteKeys.Length)];
                    // Only the first substitution that lists the name is used.
                    return true;
                }
            }
        }

        // The name wasn't there
        substituteKey = null;
        return false;
    }

    // Check if a string is all uppercase
    bool IsNameUpper(string str)
    {
        // Loop through
        for (int i = 0; i < str.Length; i++)
        {
            // An empty string counts as uppercase; any non-letter character, such as a digit or
            // space, makes this false and forces an uppercase conversion.
            if (!char.IsUpper(str[i]))
            {
                return false;
            }
        }
        return true;
    }
    #endregion
}

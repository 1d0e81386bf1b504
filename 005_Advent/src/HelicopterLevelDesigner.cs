using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replaces or removes hearts, hats and super snowflakes based on stored replacement credits and
/// the current difficulty tier.
/// </summary>
public class HelicopterLevelDesigner : LevelDesigner
{
    [Header("Helicopter Special Difficulty Fields")]
    public ItemReplacementTable[] itemReplacementTables;

    [System.Serializable]
    public class ItemReplacementTable
    {
        public string key;
        public int currentValue;
        public int maxValue;
        public int costOnItemReplace;

        /// <summary>
        /// Adds one credit, clamped so a table never holds more than maxValue.
        /// </summary>
        public void AddStoredItem()
        {
            currentValue = Mathf.Clamp(currentValue + 1, 0, maxValue);
        }

        public bool GetItemReplacement()
        {
            // A full table pays even when below cost. Example: max 2 and cost 3, at 2 it pays and
            // goes to -1.
            if (currentValue < costOnItemReplace && currentValue != maxValue)
            {
                return false; // Cannot cover cost!
            }
            else
            {
                currentValue -= costOnItemReplace;
                return true;
            }
        }

        public void Reset()
        {
            currentValue = 0;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        SkiGameController.OnReset += ResetItemTables;
    }

    private void OnDestroy()
    {
        SkiGameController.OnReset -= ResetItemTables;
    }

    protected override void ModifyLONsForDynamicDifficulty(List<LevelDataManager.LevelObjectNotation> lons)
    {
        // Credits are added before the shuffle and loop, so this batch can use them.
        AddItemReplacementsToTables();
        // Shuffled so the items that get the limited credits are picked at random.
        Shuffle(lons);

        for (int i = 0; i < lons.Count; i++)
        {
            var lon = lons[i];

            if (lon.objectKey == HEART)
            {
                // Check what "replacement tables" contain
                var needsReplacementTable = GetItemReplacementTable(HEART);

                if (needsReplacementTable != null)
                {
                    // We don't have this item in our difficulty json,
                    // Check if we have it in our storage, and replace our lon's objectKey
                    bool replaceItem = needsReplacementTable.GetItemReplacement();

                    // Items that always appear on this tier are turned into a snowflake, not
                    // dropped, when no credit is left.
                    if (LONAlwaysAppearsOnCurrentDifficultyTier(lon))
                    {
                        //If the item always appears with the current value spawn the item
                        if (!replaceItem)
                        {
                            lon.objectKey = SNOWFLAKE;
                        }
                    }
                    else
                    {
                        if (!replaceItem)
                        {
                            // Set object key to NULL
                            lon.objectKey = "NULL";
                        }
                    }
                }
            }
            else if (lon.objectKey == SANTAHAT)
            {
                // Check what "replacement tables" contain
                var needsReplacementTable = GetItemReplacementTable(SANTAHAT);

                if (needsReplacementTable != null)
                {
                    // We don't have this item in our difficulty json,
                    // check if we have it in our storage, and replace our lon's objectKey
                    bool replaceItem = needsReplacementTable.GetItemReplacement();

                    if (LONAlwaysAppearsOnCurrentDifficultyTier(lon))
                    {
                        if (!replaceItem)
                        {
                            // An uncovered hat that always appears on this tier becomes a super
                            // snowflake.
                            lon.objectKey = "SUPER_BONUS_SNOWFLAKE";
                        }
                    }
                    else
                    {
                        if (!replaceItem)
                        {
                            // Set object key to NULL
                            lon.objectKey = "NULL";
                        }
                    }
                }
            }
            else if (lon.objectKey == "SUPER_BONUS_SNOWFLAKE")
            {
                // Check what "replacement tables" contain
                var needsReplacementTable = GetItemReplacementTable("SUPER_BONUS_SNOWFLAKE");

                if (needsReplacementTable != null)
                {
                    // We don't have this item in our difficulty json,
                    // check if we have it in our storage, and replace our lon's objectKey
                    bool replaceItem = needsReplacementTable.GetItemReplacement();

                    // Super snowflakes are removed without credit, whatever the tier.
                    if (!replaceItem)
                    {
                        // Set object key to NULL
                        lon.objectKey = "NULL";
                    }
                }
            }
        }
    }

    void Shuffle<T>(List<T> list)
    {
        // Fisher - Yates Shuffle
        for (int i = 0; i < list.Count; i++)
        {
            // Picks from i to the end, so every order is equally likely.
            int randomIndex = Random.Range(i, list.Count);

            var temp = list[i];
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    bool LONAlwaysAppearsOnCurrentDifficultyTier(LevelDataManager.LevelObjectNotation lon)
    {
        int currTier = SkiGameController.instance.GetDifficultyTier();
        // A frequency of 0.99 or more counts as always. Tiers other than 0, 1 and 2 return false.
        if (currTier == 0 && lon.frequencyEasy >= 0.99f)
            return true;
        else if (currTier == 1 && lon.frequencyMedium >= 0.99f)
            return true;
        else if (currTier == 2 && lon.frequencyHard >= 0.99f)
            return true;


        return false;
    }


    public void ResetItemTables()
    {
        foreach (var itemReplacementTable in itemReplacementTables)
        {
            itemReplacementTable.Reset();
        }
    }

    /// <summary>
    /// Checks if a new item replacement is available, and adds it to the item table
    /// </summary>
    void AddItemReplacementsToTables()
    {
        var newItemReplacement = SkiGameController.instance.difficultyManager.GetNextItemReplacement();

        // Takes replacements until null. Keys with no table are dropped.
        while (newItemReplacement != null)
        {
            foreach (var itemReplacementTable in itemReplacementTables)
            {
                if (itemReplacementTable.key == newItemReplacement)
                {
                    itemReplacementTable.AddStoredItem();
                    break;
                }
            }

            newItemReplacement = SkiGameController.instance.difficultyManager.GetNextItemReplacement();
        }
    }

    ItemReplacementTable GetItemReplacementTable(string key)
    {
        foreach (var item in itemReplacementTables)
        {
            if (item.key == key)
            {
                return item;
            }
        }
        return null;
    }
}

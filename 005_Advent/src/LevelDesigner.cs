/*
 * Builds the playable chunks for the ski game. It parses level text assets from a Resources
 * folder, then picks either a whole stage or a single set at random, filtered by the current
 * difficulty tier. Each set's object notations become pooled LevelObjects parented under a pooled
 * scroller. For every set a scroller is fetched, the notations are copied into reused instances,
 * each copy passes or fails a per-tier random roll, optional dynamic-difficulty edits rewrite
 * pickup keys, and notation coordinates are mapped into the scroller's rotated bounds.
 * currentLONList and lonPool are shared between calls, so each call recycles the copies from the
 * previous one. Scrollers come back inactive inside ObjectSetData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LevelDesigner : MonoBehaviour
{
    /// <summary>
    /// Folder under a Resources directory; every TextAsset in it is parsed at Start unless debug
    /// mode is on.
    /// </summary>
    public string levelSetsResourcesDirectoryPath = "SkiGameLevels";
    public LevelObjectManager levelObjectManager;

    [Header("Level Set Generation Bounds")]
    public Vector2 levelSetBoundsX;
    public Vector2 levelSetBoundsY;
    /// <summary>
    /// Degrees about the z axis, applied to every offset before it is added to the scroller
    /// position.
    /// </summary>
    public float setObjectRotation;

    [Header("Dynamic Difficulty Mode")]
    public bool dynamicDifficultyMode;

    [Header("Debug")]
    public bool enableDebugMode;
    public LevelDataManager.LevelData testLevelData;

    public const string TREE = "TREE";
    public const string ROCK = "ROCK";
    public const string SNOWMAN = "SNOWMAN";
    public const string SNOWMAN1 = "SNOWMAN1";
    public const string SNOWMAN2 = "SNOWMAN2";
    public const string SNOWMAN3 = "SNOWMAN3";
    public const string SNOWFLAKE = "SNOWFLAKE";
    public const string SANTAHAT = "SANTAHAT";
    public const string PRESENT = "PRESENT";
    public const string HEART = "HEART";
    public const string FG_TREES = "FG_TREES";
    public const string FG_TREES_BIG = "FG_TREES_BIG";
    /// <summary>
    /// Every object key listed above, filled once by the static constructor.
    /// </summary>
    public static readonly HashSet<string> KEYS_SET;
    static LevelDesigner()
    {
        HashSet<string> keys = new HashSet<string>();
        keys.Add(TREE);
        keys.Add(ROCK);
        keys.Add(SNOWMAN);
        keys.Add(SNOWMAN1);
        keys.Add(SNOWMAN2);
        keys.Add(SNOWMAN3);
        keys.Add(SNOWFLAKE);
        keys.Add(SANTAHAT);
        keys.Add(PRESENT);
        keys.Add(HEART);
        keys.Add(FG_TREES);
        keys.Add(FG_TREES_BIG);

        KEYS_SET = keys;
    }
    private static readonly string[] SNOWMAN_KEYS = new string[] { SNOWMAN1, SNOWMAN2, SNOWMAN3 };

    /// <summary>
    /// Parsed level files; this must already be a list when LoadAllLevelDatas runs, since that
    /// method only adds to it.
    /// </summary>
    public List<LevelDataManager.LevelData> loadedLevelDatas;
    /// <summary>
    /// Working copies for the set being generated; CreateCloneOfLONs refills this list and returns
    /// this same list.
    /// </summary>
    List<LevelDataManager.LevelObjectNotation> currentLONList = new List<LevelDataManager.LevelObjectNotation>();
    /// <summary>
    /// Spare notation instances reused between calls, so repeated generation does not allocate a
    /// new notation per object.
    /// </summary>
    List<LevelDataManager.LevelObjectNotation> lonPool = new List<LevelDataManager.LevelObjectNotation>();
    /// <summary>
    /// Scratch list of pickup indices, reused by ModifyLONsForDynamicDifficulty.
    /// </summary>
    List<int> lonItemIndices = new List<int>();

    protected virtual void Awake()
    {
        // Falls back to a LevelObjectManager on the same GameObject when none was assigned in the
        // inspector.
        if (!levelObjectManager)
        {
            levelObjectManager = GetComponent<LevelObjectManager>();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // In debug mode nothing is loaded, so only levels already serialized into loadedLevelDatas
        // can be picked.
        if (!enableDebugMode) LoadAllLevelDatas();
    }

    // Update is called once per frame
    void Update()
    {
        DebugDrawLevelSetBoundingBox();
    }

    private void LoadAllLevelDatas()
    {
        TextAsset[] loadedLevelTextFiles = Resources.LoadAll<TextAsset>(levelSetsResourcesDirectoryPath);

        foreach (TextAsset asset in loadedLevelTextFiles)
        {
            // Files for which ParseFile returns null are skipped.
            LevelDataManager.LevelData levelData = LevelDataManager.ParseFile(asset.text);

            if (levelData != null)
            {
                loadedLevelDatas.Add(levelData);
            }
        }
    }

    /// <summary>
    /// Returns null when nothing is loaded or nothing passes the difficulty roll. Otherwise it
    /// returns one array: a whole stage with one entry per set, or a single set. Each stage and
    /// each set gets its own roll, so with two candidates at frequency 0.5 there is a 25% chance
    /// neither survives and null comes back.
    /// </summary>
    public ObjectSetData[] GenerateRandomSetOrStageFromLoadedLevelData()
    {
        if (loadedLevelDatas == null)
        {
            return null;
        }
        if (loadedLevelDatas.Count == 0)
        {
            return null;
        }

        List<System.Object> stagesAndLevelSets = new List<System.Object>();
        Dictionary<LevelDataManager.Stage, LevelDataManager.LevelData> stageToLevelData = new Dictionary<LevelDataManager.Stage, LevelDataManager.LevelData>(); //maps stage to parent levelData

        foreach (LevelDataManager.LevelData levelData in loadedLevelDatas)
        {
            foreach (LevelDataManager.Stage stage in levelData.stages)
            {
                if (CanSelectStageAtCurrentDifficultyTier(stage)) //check for difficulty
                {
                    stagesAndLevelSets.Add(stage);
                    stageToLevelData.Add(stage, levelData);
                }
            }

            foreach (LevelDataManager.LevelSet set in levelData.sets)
            {
                // Sets flagged stageOnly can appear only inside a stage, never on their own.
                if (!set.stageOnly && CanSelectSetAtCurrentDifficultyTier(set))
                {
                    stagesAndLevelSets.Add(set);
                }
            }
        }

        if (stagesAndLevelSets.Count == 0)
        {
            return null;
        }

        // Uniform pick among the survivors: a stage and a set that both passed have equal odds,
        // whatever their frequencies were.
        int setIndex = UnityEngine.Random.Range(0, stagesAndLevelSets.Count);
        object randObj = stagesAndLevelSets[setIndex];

        if (randObj.GetType() == typeof(LevelDataManager.Stage))
        {
            // The parent LevelData is needed because a stage stores only set names, which are
            // resolved with GetSetByName.
            LevelDataManager.LevelData levelData = stageToLevelData[(LevelDataManager.Stage)randObj];
            return GenerateStage(levelData, (LevelDataManager.Stage)randObj);
        }
        else if (randObj.GetType() == typeof(LevelDataManager.LevelSet))
        {
            return GenerateSet((LevelDataManager.LevelSet)randObj);
        }
        else
        {
            return null;
        }
    }

    //single level set
    public ObjectSetData[] GenerateSet(LevelDataManager.LevelSet levelSet)
    {
        // Wrapped in a one-element array so callers can treat a lone set like a one-set stage.
        ObjectSetData[] setObjDatas = new ObjectSetData[1]
        {
                GenerateSetFromLevelData(levelSet)
        };

        return setObjDatas;
    }
    //from single stage
    public ObjectSetData[] GenerateStage(LevelDataManager.LevelData levelData, LevelDataManager.Stage stageData)
    {
        // One output slot per set name in the stage, kept in order unless shuffled.
        ObjectSetData[] objSetDatas = new ObjectSetData[stageData.sets.Count];

        //array that will map from ObjSetDatas idx to level Set idx
        int[] mappedSetIndices = new int[objSetDatas.Length];
        for (int i = 0; i < mappedSetIndices.Length; i++)
        {
            mappedSetIndices[i] = i;
        }

        //handle special case if there is a shuffle we would like to perform
        if (stageData.shuffle.Count > 2 && ShuffleArrayValid(stageData))
        {
            int[] tempShuffledIndices = new int[stageData.shuffle.Count];
            for (int i = 0; i < tempShuffledIndices.Length; i++)
            {
                tempShuffledIndices[i] = stageData.shuffle[i];
            }
            ShuffleArray(tempShuffledIndices);

            for (int i = 0; i < stageData.shuffle.Count; i++)
            {
                mappedSetIndices[stageData.shuffle[i]] = tempShuffledIndices[i];
            }
        }

        for (int i = 0; i < mappedSetIndices.Length; i++)
        {
            LevelDataManager.LevelSet setData = levelData.GetSetByName(stageData.sets[mappedSetIndices[i]]);

            // A name with no matching set gets a placeholder set, so the slot still produces a
            // scroller and the array holds no null entries.
            if (setData == null)
            {
                setData = new LevelDataManager.LevelSet() { name = "[MISSING SET]" };
            }

            // The stage name prefixes the scroller name, giving "StageName: SetName".
            objSetDatas[i] = GenerateSetFromLevelData(setData, stageData.name);
        }

        return objSetDatas;
    }

    /// <summary>
    /// Accepts the shuffle list only if every entry is a valid slot index and none repeats.
    /// Otherwise the mapping could point two slots at one set, or point past the end of the list.
    /// </summary>
    private bool ShuffleArrayValid(LevelDataManager.Stage stageData)
    {
        HashSet<int> containedIndices = new HashSet<int>();

        foreach (int index in stageData.shuffle)
        {
            if (index < 0)
            {
                return false;
            }
            if (index >= stageData.sets.Count)
            {
                return false;
            }
            if (containedIndices.Contains(index))
            {
                return false;
            }

            containedIndices.Add(index);
        }

        return true;
    }

    private void ShuffleArray(int[] arr)
    {
        // Fisher–Yates shuffle: i walks down from the last slot, and each slot is swapped with a
        // random slot in 0..i. The int form of Random.Range excludes its max, hence i + 1.
        int i = arr.Length;
        while (i > 1)
        {
            i--;
            int k = UnityEngine.Random.Range(0, i + 1);
            int temp = arr[k];
            arr[k] = arr[i];
            arr[i] = temp;
        }
    }


    private ObjectSetData GenerateSetFromLevelData(LevelDataManager.LevelSet set, string prefixName = "")
    {
        PoolableEmpty newLevelScroller = GetLevelScroller();
        newLevelScroller.name = set.name;
        // Stage sets pass their stage name; lone sets keep the plain set name.
        if (prefixName != "")
        {
            newLevelScroller.name = prefixName + ": " + newLevelScroller.name;
        }

        // Works on copies, so the filtering and key rewrites below never alter the loaded level
        // data.
        currentLONList = CreateCloneOfLONs(set.levelObjectNotations);

        List<LevelObject> spawnedObjects = new List<LevelObject>();

        //check for difficulty - if its too rare, then dont add it to the level
        for (int i = 0; i < currentLONList.Count;)
        {
            if (!CanSpawnLONAtCurrentDifficultyTier(currentLONList[i]))
            {
                lonPool.Add(currentLONList[i]);
                currentLONList.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        if (dynamicDifficultyMode)
        {
            // Runs after filtering, so only surviving objects can take part in the item swap.
            ModifyLONsForDynamicDifficulty(currentLONList);
        }

        for (int i = 0; i < currentLONList.Count; i++)
        {
            spawnedObjects.Add(GetLevelObjectFromLON(newLevelScroller, currentLONList[i]));
        }

        // Left inactive; the caller decides when the set enters play.
        newLevelScroller.gameObject.SetActive(false);

        return new ObjectSetData(newLevelScroller, spawnedObjects.ToArray());
    }

    private List<LevelDataManager.LevelObjectNotation> CreateCloneOfLONs(List<LevelDataManager.LevelObjectNotation> lons)
    {
        // Returns the previous call's copies to the pool first, so the pool plus the current list
        // together hold every notation instance created so far.
        while (currentLONList.Count > 0)
        {
            lonPool.Add(currentLONList[0]);
            currentLONList.RemoveAt(0);
        }

        // Grows the pool just enough to cover this set's notation count.
        while (lonPool.Count < lons.Count)
        {
            lonPool.Add(new LevelDataManager.LevelObjectNotation());
        }

        //transfer from pool
        for (int i = 0; i < lons.Count; i++)
        {
            // Takes instances from the front of the pool and overwrites them with Copy.
            LevelDataManager.LevelObjectNotation lonClone = lonPool[0];
            lonPool.RemoveAt(0);
            lonClone.Copy(lons[i]);
            currentLONList.Add(lonClone);
        }

        // Returns currentLONList itself, not a new list.
        return currentLONList;
    }

    //adjust the given lons to handle a changing difficulty
    protected virtual void ModifyLONsForDynamicDifficulty(List<LevelDataManager.LevelObjectNotation> lons)
    {
        //first we should set a new object key for the "items" the player can pick up
        lonItemIndices.Clear();
        for (int i = 0; i < lons.Count; i++)
        {
            LevelDataManager.LevelObjectNotation currLON = lons[i];

            if (currLON.objectKey == SANTAHAT || currLON.objectKey == PRESENT || currLON.objectKey == HEART || currLON.objectKey == SNOWFLAKE)
            {
                currLON.objectKey = SkiGameController.instance.player.IsWearingSantaHat ? PRESENT : SNOWFLAKE;
                lonItemIndices.Add(i);
            }
        }

        //next we should randomly select an index to replace with one of the bonus items

        int replaceIndex = -1;
        // Sets without pickups skip the replacement step entirely.
        if (lonItemIndices.Count > 0)
        {
            replaceIndex = lonItemIndices[UnityEngine.Random.Range(0, lonItemIndices.Count)];
        }

        if (replaceIndex != -1)
        {
            string replaceKey = SkiGameController.instance.difficultyManager.GetNextItemReplacement();
            // A null or blank replacement leaves the normalized key in place.
            if (!string.IsNullOrWhiteSpace(replaceKey)) lons[replaceIndex].objectKey = replaceKey;
        }
    }

    /// <summary>
    /// Builds length independent five-tree sets, without using the loaded level data.
    /// </summary>
    public ObjectSetData[] GetTreeLevel(int length)
    {
        ObjectSetData[] spawnedLevelSets = new ObjectSetData[length];

        for (int i = 0; i < length; i++)
        {
            spawnedLevelSets[i] = GenerateTreeSet();
        }

        return spawnedLevelSets;
    }

    private ObjectSetData GenerateTreeSet()
    {
        PoolableEmpty newLevelScroller = GetLevelScroller();
        List<LevelObject> spawnedObjects = new List<LevelObject>();

        int numObjects = 5;

        for (int i = 0; i < numObjects; i++)
        {
            // Spreads the trees evenly in x at normalized 0, 0.2, 0.4, 0.6 and 0.8, each nudged
            // right by up to 0.05.
            float normX = (float)i / numObjects + UnityEngine.Random.Range(0.0f, .05f);
            // Snaps y to one of three rows: 0.25, 0.5 or 0.75, since the int form of
            // Random.Range(1, 4) yields 1 to 3. Each row is then jittered by up to ±0.05.
            float normY = (UnityEngine.Random.Range(1, 4) * .25f) + UnityEngine.Random.Range(-0.05f, 0.05f);

            spawnedObjects.Add(GetLevelObject(newLevelScroller, TREE, normX, normY));
        }

        newLevelScroller.gameObject.SetActive(false);

        return new ObjectSetData(newLevelScroller, spawnedObjects.ToArray());
    }

    private LevelObject GetLevelObjectFromLON(PoolableEmpty setParent, LevelDataManager.LevelObjectNotation lon)
    {
        string objKey = lon.objectKey;
        LevelObject newLevelObj = null;

        try
        {
            // Any exception from the pool lookup is logged with its key and rethrown, so the
            // failing notation can be identified.
            newLevelObj = levelObjectManager.GetPoolEntryByName(objKey).pool.GetInstanceFromPool() as LevelObject;
        }
        catch (Exception e)
        {
            Debug.LogError(objKey);
            Console.WriteLine(e);
            throw;
        }

        Vector2 posInSet = TranslateLONPositionToLevelSetPosition(setParent.transform.position, lon);

        // Position is set in world space before parenting; Unity's parent setter keeps the world
        // position, so the object stays where it was placed.
        newLevelObj.transform.position = posInSet;
        newLevelObj.transform.parent = setParent.transform;

        return newLevelObj;
    }

    private Vector2 TranslateLONPositionToLevelSetPosition(Vector3 startPosition, LevelDataManager.LevelObjectNotation lon)
    {
        // x maps 0..XBounds to 0..1. y is inverted: y = 0 gives 1 and y = YBounds gives 0, i.e. 1
        // - y / YBounds.
        float normX = InverseLerpUnclamped(0, LevelDataManager.XBounds, lon.position.x);
        float normY = InverseLerpUnclamped(LevelDataManager.YBounds, 0, lon.position.y);

        return TranslateNormalizedPositionToLevelSetPosition(startPosition, normX, normY);
    }

    private bool CanSpawnLONAtCurrentDifficultyTier(LevelDataManager.LevelObjectNotation lon)
    {
        // Tiers 0, 1 and 2 select the easy, medium and hard frequency, and any other tier drops
        // every object. Random.value lies in 0..1 inclusive, so a frequency of 1 always spawns and
        // 0.3 spawns about 30% of the time.
        int difficultyTier = SkiGameController.instance.GetDifficultyTier();

        switch (difficultyTier)
        {
            case 0:
                return UnityEngine.Random.value <= lon.frequencyEasy;
            case 1:
                return UnityEngine.Random.value <= lon.frequencyMedium;
            case 2:
                return UnityEngine.Random.value <= lon.frequencyHard;
            default:
                return false;
        }
    }

    private bool CanSelectStageAtCurrentDifficultyTier(LevelDataManager.Stage stage)
    {
        // Same tier rule as for objects, applied to a whole stage.
        int difficultyTier = SkiGameController.instance.GetDifficultyTier();

        switch (difficultyTier)
        {
            case 0:
                return UnityEngine.Random.value <= stage.frequencyEasy;
            case 1:
                return UnityEngine.Random.value <= stage.frequencyMedium;
            case 2:
                return UnityEngine.Random.value <= stage.frequencyHard;
            default:
                return false;
        }
    }

    private bool CanSelectSetAtCurrentDifficultyTier(LevelDataManager.LevelSet set)
    {
        // Same tier rule, applied to a single set.
        int difficultyTier = SkiGameController.instance.GetDifficultyTier();

        switch (difficultyTier)
        {
            case 0:
                return UnityEngine.Random.value <= set.frequencyEasy;
            case 1:
                return UnityEngine.Random.value <= set.frequencyMedium;
            case 2:
                return UnityEngine.Random.value <= set.frequencyHard;
            default:
                return false;
        }
    }

    private Vector3 TranslateNormalizedPositionToLevelSetPosition(Vector3 startPosition, float nx, float ny)
    {
        // Lerps each normalized axis across its bounds, rotates that offset by setObjectRotation
        // degrees about z, then adds it to startPosition. For example, x bounds (0, 10), nx 0.5
        // and no rotation give an x offset of 5.
        return startPosition + (Quaternion.AngleAxis(setObjectRotation, Vector3.forward) * new Vector3(
            Mathf.LerpUnclamped(levelSetBoundsX.x, levelSetBoundsX.y, nx),
            Mathf.LerpUnclamped(levelSetBoundsY.x, levelSetBoundsY.y, ny),
            0));
    }

    private LevelObject GetLevelObject(PoolableEmpty setParent, string key, float nx, float ny)
    {
        // Unlike GetLevelObjectFromLON, this method does not catch pool lookup failures.
        LevelObject newLevelObj = (levelObjectManager.GetPoolEntryByName(key).pool.GetInstanceFromPool() as LevelObject);
        Vector3 position = TranslateNormalizedPositionToLevelSetPosition(setParent.transform.position, nx, ny);

        newLevelObj.transform.position = position;
        newLevelObj.transform.parent = setParent.transform;

        return newLevelObj;
    }

    private PoolableEmpty GetLevelScroller()
    {
        PoolableEmpty newLevelScroller = levelObjectManager.levelScrollerPool.GetInstanceFromPool() as PoolableEmpty;
        // Every scroller starts at the controller's starting scroll position, so set contents are
        // laid out relative to that point.
        newLevelScroller.transform.position = SkiGameController.instance.startingLevelScrollPosition;
        newLevelScroller.name = "Level Scroller";

        return newLevelScroller;
    }

    private void DebugDrawLevelSetBoundingBox()
    {
    }

    public LevelDataManager.LevelData GetLevelData(int index)
    {
        // index must lie within loadedLevelDatas; List indexing throws otherwise.
        return loadedLevelDatas[index];
    }

    private float InverseLerpUnclamped(float a, float b, float value)
    {
        // Equal endpoints would divide by zero, so 0 is returned instead.
        if (a != b)
            return (value - a) / (b - a);
        return 0.0f;
    }

    /// <summary>
    /// Picks amount objects by pool-entry weight; they are taken from the pools but not positioned
    /// or parented.
    /// </summary>
    public LevelObject[] GetRandomLevelSet(int amount)
    {
        LevelObject[] levelObjs = new LevelObject[amount];

        LevelObjectManager.PoolEntry[] entries = levelObjectManager.poolEntries;

        for (int i = 0; i < amount; i++)
        {
            int randIndex = WeightedRandomLevelObjectSelection();

            LevelObjectManager.PoolEntry entry = entries[randIndex];

            levelObjs[i] = entry.pool.GetInstanceFromPool() as LevelObject;
        }

        return levelObjs;
    }

    private int WeightedRandomLevelObjectSelection()
    {
        // Roulette selection: a roll scaled to the weight total walks down the weights in turn.
        // With weights [1, 3], a roll of 2.5 skips entry 0 (2.5 ≥ 1), drops to 1.5 and picks entry
        // 1 (1.5 < 3), so entry 1 wins about 75% of the time.
        LevelObjectManager.PoolEntry[] entries = levelObjectManager.poolEntries;
        float totalWeight = 0;
        for (int i = 0; i < entries.Length; i++)
        {
            totalWeight += entries[i].weight;
        }

        float randomN = UnityEngine.Random.value * totalWeight;

        for (int i = 0; i < entries.Length; i++)
        {
            if (randomN < entries[i].weight)
            {
                return i;
            }

            randomN -= entries[i].weight;
        }

        // Reached when the roll equals the total (a Random.value of 1) or all weights are zero;
        // falls back to the first entry.
        return 0;
    }
}

/*
 * Spawns pooled bonus items on a timer beside the camera's view and moves each one along the level
 * scroll direction until its lifetime ends. Update first returns the items that expired last
 * frame, then may spawn one, then advances the live items and queues any that have just expired.
 * Collected bonus items bank super items, and each banked one turns the next spawn into an item
 * from the super pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class HelicopterBonusModeItemLauncher : MonoBehaviour
{
    /// <summary>
    /// One launched item: its pooled object plus its remaining lifetime and speed, which are
    /// overwritten by objLifetime and objSpeed at spawn.
    /// </summary>
    [Serializable]
    public class LaunchedLevelObject
    {
        public LevelObject levelObject;
        public float lifetime = 3f; //Time alive before returning to pool
        public float speed = 5f;
    }

    public SuperHelicopterBGMove superBGMover;
    public LevelObjectManager levelObjectManager;

    List<LaunchedLevelObject> spawnedObjects = new List<LaunchedLevelObject>();
    List<LaunchedLevelObject> expiredLaunchedObjects = new List<LaunchedLevelObject>();
    /// <summary>
    /// Time between spawning
    /// </summary>
    public float spawnTime;
    /// <summary>
    /// Counts down to the next spawn; it starts at 0, so the first spawn happens on the first
    /// enabled frame.
    /// </summary>
    float timer;

    public bool launcherEnabled;

    /// <summary>
    /// Time alive before returning to pool
    /// </summary>
    public float objLifetime;
    public float objSpeed;
    public Vector2 verticalRange;
    public int itemsCollected;

    public int storedSuperBonusItems;
    public int superBonusItemCounter;
    public int superBonusItemCollectionThreshold = 5;

    LevelObjectManager.PoolEntry bonusSnowflakePoolEntry;
    LevelObjectManager.PoolEntry bonusStarPoolEntry;

    void Start()
    {
        LevelObject.ReturnedToPool += LevelObjectReturnedToPool;
        BonusItem.OnBonusItemCollectedEvent += OnBonusItemCollected;

        // Either lookup may yield null; a null entry skips that spawn, though a banked super item
        // is still spent.
        bonusSnowflakePoolEntry = levelObjectManager.GetPoolEntryByName("BONUS_SNOWFLAKE");
        bonusStarPoolEntry = levelObjectManager.GetPoolEntryByName("SUPER_BONUS_SNOWFLAKE");
    }

    void OnDisable()
    {
        LevelObject.ReturnedToPool -= LevelObjectReturnedToPool;
        BonusItem.OnBonusItemCollectedEvent -= OnBonusItemCollected;
    }

    public void Update()
    {
        if (SkiGameController.instance.isPaused) return;

        //Cleanup old items that expire
        foreach (var expiredObj in expiredLaunchedObjects)
        {
            // Return is deferred to here because a List can't be changed while the foreach below
            // is walking it.
            expiredObj.levelObject.ReturnToPool();
            spawnedObjects.Remove(expiredObj);
        }

        expiredLaunchedObjects.Clear();

        if (launcherEnabled)
        {
            // A spawnTime of 0 or less turns spawning off. The timer resets before the pool fetch,
            // so a failed fetch still waits a full interval; e.g. spawnTime 2 gives about one
            // spawn every 2 seconds.
            if (timer <= 0 && spawnTime > 0)
            {
                timer = spawnTime;

                // Choose which item to spawn
                LevelObjectManager.PoolEntry pooledObjectEntry = bonusSnowflakePoolEntry;
                if (storedSuperBonusItems > 0)
                {
                    pooledObjectEntry = bonusStarPoolEntry;
                    storedSuperBonusItems--;
                }

                // Spawn item
                if (pooledObjectEntry != null)
                {
                    LevelObject levelObject = pooledObjectEntry.pool.GetInstanceFromPool() as LevelObject;
                    if (levelObject != null)
                    {
                        //Set sprite to spawn off screen of camera
                        var screenPositionPos = new Vector3(
                            superBGMover.CloudOnScreenPosition.x,
                            superBGMover.CloudOnScreenPosition.y,
                            levelObject.transform.position.z
                        );
                        // y is 0 plus a random offset within verticalRange, both ends inclusive
                        // for floats; z keeps the object's own depth.
                        levelObject.transform.position = screenPositionPos + (Vector3.up * Random.Range(verticalRange.x, verticalRange.y));

                        spawnedObjects.Add(new LaunchedLevelObject() { levelObject = levelObject, lifetime = objLifetime, speed = objSpeed });
                    }
                }
            }

            timer -= Time.deltaTime;
        }

        // This loop runs even while disabled, which is how TurnOff lets existing items finish
        // their flight.
        foreach (var spawnedObject in spawnedObjects)
        {
            spawnedObject.lifetime -= Time.deltaTime;

            spawnedObject.levelObject.transform.Translate(spawnedObject.speed * Time.deltaTime * SkiGameController.instance.LevelScrollDirection);

            if (spawnedObject.lifetime <= 0)
            {
                //This lifetime is over, return this item to pool
                expiredLaunchedObjects.Add(spawnedObject);
            }
        }
    }

    void LevelObjectReturnedToPool(LevelObject obj)
    {
        RemoveLaunchedObject(obj);
    }

    void RemoveLaunchedObject(LevelObject levelObject)
    {
        // Runs for every pooled object returned anywhere; objects this launcher didn't spawn find
        // no match and are ignored.
        var match = spawnedObjects.Find(x => x.levelObject == levelObject);

        if (match != null)
        {
            match.levelObject.ReturnToPool();
            spawnedObjects.Remove(match);
        }
    }

    void OnBonusItemCollected()
    {
        itemsCollected++;
        superBonusItemCounter++;
        // Each full threshold of collections banks one super item; e.g. with threshold 5, the
        // fifth collection raises stored to 1 and leaves the counter at 0.
        while (superBonusItemCounter >= superBonusItemCollectionThreshold)
        {
            storedSuperBonusItems++;
            superBonusItemCounter -= superBonusItemCollectionThreshold;
        }
    }

    /// <summary>
    /// Enables this launcher, begins spawning items
    /// </summary>
    public void TurnOn()
    {
        launcherEnabled = true;
        storedSuperBonusItems = superBonusItemCounter = itemsCollected = 0;
    }

    /// <summary>
    /// Disables this launcher, but any spawned items will continue exhibiting their behavior until done
    /// </summary>
    public void TurnOff()
    {
        launcherEnabled = false;
    }

    /// <summary>
    /// Disables this launcher and kills any existing items instantly
    /// </summary>
    public void TurnOffInstant()
    {
        launcherEnabled = false;

        foreach (var spawned in spawnedObjects)
        {
            // Items are queued here and leave on the next unpaused Update rather than at once.
            spawned.lifetime = -1;
            expiredLaunchedObjects.Add(spawned);
        }
    }
}

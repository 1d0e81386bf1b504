/*
 * Runs the ski game each frame. Level sets scroll from a start position to an end position, the
 * next set is pulled in as an older one passes halfway, finished sets are recycled, and everything
 * is depth-sorted with the player. Sets wait in queuedObjectSets, join objectSets when activated,
 * advance a progress t from 0 to 1 by the smoothed scroll speed, and are cleaned up at t >= 1.
 * Scroll speed comes from the difficulty manager, or from the fast speed while the Santa hat is
 * worn. Pickups, obstacle hits, pausing and game end go through here, and ResetGame, run at Start,
 * restores everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SkiGameController : MonoBehaviour {
    
    public static event System.Action OnReset;

    public GameStateType gameStateType = GameStateType.GameRunning;


    /// <summary>
    /// Set in Awake, so the last controller to wake is the one that SkiGameState, the difficulty
    /// manager and the save-data controller reach through it.
    /// </summary>
    public static SkiGameController instance;
    
    public Player player;
    public ExpandUI expandUI;
    [HideInInspector] public SkiGameSFXManager sfxManager;
    public GameScreenController gameScreenController;
    

    [HideInInspector] public SkiGameDifficultyManager difficultyManager;
    [Header("Game State")]
    public SkiGameState gameState;
    public DifficultyLevel[] difficultyLevels;
    public SkiGameEndHandler gameEndHandler;

    public bool isPaused;
    private bool _pausingAllowed = true;
    /// <summary>
    /// Turning pausing off also unpauses at once, and listeners are notified on every set, even
    /// when the value is unchanged.
    /// </summary>
    public bool PausingAllowed {
        get {
            return _pausingAllowed;
        }
        set {
            _pausingAllowed = value;
            if(!_pausingAllowed) UnpauseGame();
            OnPausingAllowedChanged?.Invoke(_pausingAllowed);
        }
    }
    public bool tutorialModeEnabled;
    public static event System.Action OnPaused;
    public static event System.Action OnUnpaused;
    public static event System.Action<bool> OnPausingAllowedChanged;
    
    [Header("Level Scrolling")]
    public Vector3 startingLevelScrollPosition;
    public Vector3 endingLevelScrollPosition;
    public float fastScrollSpeed;
    public float scrollSpeedSmoothRate;
    /// <summary>
    /// Eased scroll speed in progress units per second; it snaps down instantly but rises at most
    /// scrollSpeedSmoothRate per second.
    /// </summary>
    private float workingScrollSpeed;
    public Vector3 LevelScrollDirection => (endingLevelScrollPosition - startingLevelScrollPosition).normalized;
    private Coroutine scrollSpeedMultiplierCoroutine;
    private float workingScrollSpeedMultiplier = 1;
    /// <summary>
    /// Depth sorting spreads objects from z 0 up toward, but never reaching, this value.
    /// </summary>
    public float maxZDepth;

    [Header("Level Generation")]
    public LevelObjectManager levelObjectManager;
    public Vector2 levelSetBoundsX;
    public Vector2 levelSetBoundsY;
    public float setObjectRotation;
    [Header("Object Sets")]
    public List<ObjectSetData> objectSets = new List<ObjectSetData>();
    public List<ObjectSetData> queuedObjectSets = new List<ObjectSetData>();
    /// <summary>
    /// Sets that have already triggered a spawn by passing t = 0.5, so each set triggers at most
    /// once.
    /// </summary>
    private HashSet<ObjectSetData> setsHalfwayThrough = new HashSet<ObjectSetData>();
    /// <summary>
    /// Until this is set, only empty sets are queued and difficulty does not grow over time.
    /// </summary>
    private bool playerHasMovedSinceLevelStart;

    public List<Transform> sortList = new List<Transform>();

    [Header("Presents")]
    public PresentTypeData[] presents;

    
    void Awake() {
        instance = this;
        player = FindObjectOfType<Player>();
        expandUI = FindObjectOfType<ExpandUI>();
        sfxManager = FindObjectOfType<SkiGameSFXManager>();
        difficultyManager = FindObjectOfType<SkiGameDifficultyManager>();
        // Static events outlive this object, so both handlers are removed again in OnDestroy.
        Player.OnPlayerMovementDetected += PlayerMovementDetected;
        LevelObject.ReturnedToPool += LevelObjectReturnedToPool;
    }

    void Start() {
        ResetGame();
    }

    public void OnDestroy() {
        Player.OnPlayerMovementDetected -= PlayerMovementDetected;
        LevelObject.ReturnedToPool -= LevelObjectReturnedToPool;
    }

    /// <summary>
    /// Resets the game. Resets the player, the game state, and regenerates level data
    /// </summary>
    public void ResetGame() {
        CleanupAllSets();
        player.Reset();
        gameState.Reset();
        SetDifficultyLevel();
        // With duration 0 the coroutine skips its loop, so the multiplier is back to 1 before
        // StartCoroutine returns.
        ChangeScrollSpeedMultiplier(1);
        workingScrollSpeed = GetCurrentScrollSpeed();
        playerHasMovedSinceLevelStart = false;
        difficultyManager.ResetDifficulty();
        PausingAllowed = true;
        UnpauseGame();
        OnReset?.Invoke();
    }

    public void EnterTutorialMode() {
        tutorialModeEnabled = true;
    }

    public void ExitTutorialMode() {
        tutorialModeEnabled = false;
    }

    /// <summary>
    /// Called by game over screen when it's visible at the end of the game
    /// </summary>
    public void EnterGameOverState() {
        PausingAllowed = false;
    }

    /// <summary>
    /// To be called when all screen transitions should be faded to black, instead of using horizontal transitions (such as restarting due to a game over)
    /// </summary>
    public void ResetGameWithFade() {
        gameScreenController.GoToScreen("Game", ResetGame);
    }

    /// <summary>
    /// Yep, exits to title. Obviously
    /// </summary>
    public void ExitToTitle() {
        gameScreenController.GoToScreen("Title", ResetGame);
    }

    /// <summary>
    /// Called when the player loses 
    /// </summary>
    public void EndGame() {
        // A configured end handler replaces the default flow entirely; otherwise the run is merged
        // into save data before the results screen opens.
        if (gameEndHandler != null) {
            gameEndHandler.EndGame();
            return;
        }

        SkiGameSaveDataController.UpdateSaveData();
        ResultsScreen.ShowWinModalOnEnter();
        gameScreenController.GoToScreen("Results");
    }

    /// <summary>
    /// Called by an obstacle level object when the player hits it.
    /// Updates GameController state and calls player hit animations
    /// </summary>
    /// <param name="obstacle"></param>
    public void HitObstacle(Obstacle obstacle) {
        // At health 2 or more a hit costs one point and lowers difficulty by the table entry for
        // the health left; e.g. health 3 becomes 2 and decreaseDifficultyByHealthTable[2] is
        // subtracted. At health 1 or less, health goes to 0 and snowball mode starts, with no
        // difficulty drop.
        if(player.health > 1) {
            player.health--;
            player.HitObstacle();
            difficultyManager.DecreaseCurrentDifficultyByHealth(player.health);
        }else {
            player.health = 0;
            player.SnowballMode();
        }
    }

    /// <summary>
    /// Called by a heart ItemPickup when it is collected.
    /// </summary>
    /// <param name="item"></param>
    public void CollectHeart(ItemPickup item) {
        CollectItem(item);
        gameState.achievements.totalHeartsCollected++;
    }

    /// <summary>
    /// Called by a Santa ItemPickup when it is collected.
    /// </summary>
    /// <param name="item"></param>
    public void CollectSantaHat(ItemPickup item) {
        CollectItem(item);
        gameState.achievements.collectedSantaHat = true;
    }

    /// <summary>
    /// Called by a Present ItemPickup when it is collected.
    /// </summary>
    /// <param name="item"></param>
    public void CollectPresent(ItemPickup item, int type = -1) {
        CollectItem(item);
        // The default -1 means the pickup has no present type, so only score and difficulty
        // change; otherwise type indexes the ten-entry uniquePresentsCollected array.
        if(type == -1) return;
        gameState.achievements.uniquePresentsCollected[type] = true;
    }

    /// <summary>
    /// Called when an item is collected
    /// Updates score and item collection state
    /// </summary>
    /// <param name="item"></param>
    public void CollectItem(ItemPickup item) {
        // The item also advances the difficulty manager's pickup counter, which can store a
        // replacement item.
        gameState.score += item.value;
        difficultyManager.IncreaseDifficulty(item.currentDifficultyIncrease, item.minimumDifficultyIncrease);
        difficultyManager.CollectItem();
    }

    /// <summary>
    /// Sets the current difficulty level data based on score.
    /// </summary>
    private void SetDifficultyLevel() {
        // Climbs while score reaches the current level's maxScore, stopping at the last entry;
        // e.g. with three levels whose maxScores are 100 and 300, a score of 350 climbs from 0 to
        // 2. A score below the current level's startingScore restarts the climb from 0.
        var current = difficultyLevels[gameState.difficultyLevel];
        if(gameState.score < current.startingScore) {
            gameState.difficultyLevel = 0;
            Debug.LogError($"Difficulty discrepency. (Level {gameState.difficultyLevel}, but score is {gameState.score} < {current.startingScore}.) Recalculating difficulty level");
        }

        while(gameState.difficultyLevel < (difficultyLevels.Length - 1) && gameState.score >= difficultyLevels[gameState.difficultyLevel].maxScore) {
            gameState.difficultyLevel++;
        }
    }
    public int GetDifficultyTier() {
        // Splits normalized difficulty into thirds: 0.2 gives tier 0, 0.5 gives floor(1.5) = 1,
        // and 1.0 gives 3, clamped to 2.
        return Mathf.Min(Mathf.FloorToInt(difficultyManager.GetNormalizedDifficultyLevel()*3), 2);
    }

    /// <summary>
    ///Increases player health by one. Player is flashed green before adjustment
    /// </summary>
    public void IncreaseHealth() {
        if(player.health < player.maxHealth) {
            player.ColorFlashAnimation(.5f, Color.green);
        }

        player.health = Mathf.Min(player.health + 1, player.maxHealth);
    }

    void Update() {
        SetDifficultyLevel();

        if(!isPaused && !tutorialModeEnabled) {
            SmoothLevelScrollSpeedTransitions();
            ScrollStage();
            DepthSortAllObjects();

            // Difficulty grows over time only once the player has moved and while health is above
            // 0.
            if(playerHasMovedSinceLevelStart && player.health > 0)
                difficultyManager.UpdateDifficultySystem();
        }
    }

    private void LateUpdate() {
        //Pause on escape key
        if(Input.GetKeyDown(KeyCode.Escape)) {
            Advent.Core.SettingsManager.instance.HideSettingsMenu();
            TogglePause();
        }
    }
    
    /// <summary>
    /// Depth sorts the player with the scrolling level objects. This gives the illusion of the player moving between behind and in front of objects.
    /// </summary>
    private void DepthSortAllObjects() {
        // gather all transforms in list and sort Y in descending order
        sortList.Clear();
        foreach(ObjectSetData objSet in objectSets) {
            foreach(LevelObject obj in objSet.levelObjects) {
                sortList.Add(obj.transform);
            }
        }
        sortList.Add(player.transform);
        if(sortList.Count == 0) {
            return;
        }
        // Sorts by ascending y, and the loop below then assigns z in that order, so lower objects
        // get smaller z. With four transforms, z is 0, 0.25, 0.5 and 0.75 of maxZDepth.
        sortList.Sort((a,b) => {
            if(a.transform.position.y < b.transform.position.y) {
                return -1;
            }else if(a.transform.position.y > b.transform.position.y) {
                return 1;
            }
            return 0;
        });

        for(int i = 0; i < sortList.Count; i++) {
            SetZ(sortList[i], Mathf.Lerp(0, maxZDepth, (float)i / (float)sortList.Count));
        }
        player.zRenderDepth = player.transform.position.z;
    }

    private void SetZ(Transform t, float z) {
        t.position = new Vector3(t.position.x, t.position.y, z);
    }

    /// <summary>
    /// Unpausing is refused while pausing is disallowed, while the settings overlay is active, or
    /// while expandUI exists and is open.
    /// </summary>
    public void TogglePause() {
        if(isPaused) {
            if(!PausingAllowed) return;
            if(Advent.Core.SettingsManager.instance.overlay.activeSelf) {
				return;
			}
            
            if(expandUI && !expandUI.IsOpen)
            {
                UnpauseGame();
            } else if (!expandUI)
            {
                UnpauseGame();
            }
        } else {
            if(!PausingAllowed) return;
            
            PauseGame();
        }
    }

    public void PauseGame() {
        if(!PausingAllowed) return;
        OnPaused?.Invoke();
        if(expandUI && !expandUI.IsOpen) expandUI.forceExpandUI(true);
        isPaused = true;
    }

    /// <summary>
    /// Unlike PauseGame, this ignores PausingAllowed, which lets the PausingAllowed setter force an
    /// unpause.
    /// </summary>
    public void UnpauseGame() {
        OnUnpaused?.Invoke();
        if(expandUI && expandUI.IsOpen) expandUI.forceExpandUI(false);
        isPaused = false;
    }

    
    /// <summary>
    /// Takes care of all level set behaviors, including instantiating objects, scrolling, and cleanup
    /// </summary>
    private void ScrollStage() {
        // Cleanup runs first, so sets that reached t >= 1 last frame are recycled before
        // scrolling, and spawning then sees this frame's t values.
        CleanupLevelSets();
        ScrollLevelSets();
        SpawnNextLevelSet();
    }

    private void SpawnNextLevelSet() {
        for(int i = 0; i < objectSets.Count; i++) {
            ObjectSetData set = objectSets[i];
            // A set passing t = 0.5 starts the oldest queued set; if the queue is empty, a new set
            // or stage is queued first. The early returns start at most one set per frame.
            if(!setsHalfwayThrough.Contains(set) && set.t > .5f) {
                setsHalfwayThrough.Add(set);
                if(GetNextSetInQueue()) {
                    return;
                }
                DecideNextLevelToQueue();
                if(GetNextSetInQueue()) {
                    return;
                }
            }
        }



        // When nothing is scrolling or queued, as right after a reset, an empty set is queued and
        // then started by the next check in this same call.
        if(objectSets.Count == 0 && queuedObjectSets.Count == 0) {
            QueueEmptyLevelSet();
        }

        if(objectSets.Count == 0 && queuedObjectSets.Count > 0) {
            GetNextSetInQueue();
        }
    }

    private void DecideNextLevelToQueue() {
        // if player hasn't moved yet, skip to empty set
        if(!playerHasMovedSinceLevelStart) {
            QueueEmptyLevelSet();
            return;
        }

        // A null or empty result from the level designer falls back to an empty set, so each call
        // here leaves at least one set queued.
        ObjectSetData[] newSets = levelObjectManager.levelDesigner.GenerateRandomSetOrStageFromLoadedLevelData();
        if(newSets != null && newSets.Length > 0) {
            queuedObjectSets.AddRange(newSets);
        }else{
            QueueEmptyLevelSet();
        }
    }

    private bool GetNextSetInQueue() {
        if(queuedObjectSets.Count > 0) {
            ObjectSetData curSet = queuedObjectSets[0];
            queuedObjectSets.RemoveAt(0);
            SetupQueuedLevelSetForScrolling(curSet);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds 5 to 19 random objects (the int Random.Range excludes its upper bound). Each is
    /// placed at a random point within the X and Y bounds, rotated by setObjectRotation about z,
    /// and the set is added straight to objectSets without queueing.
    /// </summary>
    private void GenerateLevelSet() {
        PoolableEmpty levelEmptyParent = levelObjectManager.levelScrollerPool.GetInstanceFromPool() as PoolableEmpty;
        levelEmptyParent.transform.position = startingLevelScrollPosition;
        
        int numObjects = Random.Range(5, 20);
        LevelObject[] levelObjects = levelObjectManager.levelDesigner.GetRandomLevelSet(numObjects);
        foreach(LevelObject lo in levelObjects) {
            Component loc = lo;
            loc.transform.parent = levelEmptyParent.transform; // Send the Level object to Parent's Transforms
            Vector3 loc_coord = Quaternion.AngleAxis(setObjectRotation, Vector3.forward)
            * new Vector3(Random.Range(levelSetBoundsX.x, levelSetBoundsX.y),
            Random.Range(levelSetBoundsY.x, levelSetBoundsY.y), 0);
            loc.transform.localPosition = loc_coord;
        }
        objectSets.Add(new ObjectSetData(levelEmptyParent, levelObjects));
    }

    private void SetupQueuedLevelSetForScrolling(ObjectSetData queuedSet) {
        queuedSet.setParent.gameObject.SetActive(true);
        objectSets.Add(queuedSet);
    }

    private void QueueEmptyLevelSet() {
        PoolableEmpty levelEmptyParent = levelObjectManager.levelScrollerPool.GetInstanceFromPool() as PoolableEmpty; //Get parent from the Pool
        queuedObjectSets.Add(new ObjectSetData(levelEmptyParent));
    }

    private void GenerateEmptyLevelSet() { //Variant of QueueEmptyLevelSet, but sets up for scrolling without queueing.
        PoolableEmpty levelEmptyParent = levelObjectManager.levelScrollerPool.GetInstanceFromPool() as PoolableEmpty; 
        objectSets.Add(new ObjectSetData(levelEmptyParent));
    }

    /// <summary>
    /// Speed drops to the goal within one frame but rises gradually; e.g. at rate 0.1, going from
    /// 0.2 to 0.5 takes 3 seconds.
    /// </summary>
    private void SmoothLevelScrollSpeedTransitions() {
        float goalScrollSpeed = GetCurrentScrollSpeed();
        if(workingScrollSpeed > goalScrollSpeed) {
            workingScrollSpeed = goalScrollSpeed;
        }
        workingScrollSpeed = Mathf.MoveTowards(workingScrollSpeed, goalScrollSpeed, scrollSpeedSmoothRate * Time.deltaTime); 
    }

    private void ScrollLevelSets() {
        for(int i = 0; i < objectSets.Count; i++) {
            ObjectSetData levelSet = objectSets[i];
            
            // At a speed of 0.25 a set crosses from start to end in 4 seconds. Vector3.Lerp clamps
            // t, so a set past 1 stays at the end position until cleanup.
            float scrollSpeed = GetCurrentScrollSpeedSmooth();
                                
            float t = levelSet.t + (scrollSpeed * Time.deltaTime);

            levelSet.setParent.transform.position = Vector3.Lerp(startingLevelScrollPosition, endingLevelScrollPosition, t);
            levelSet.t = t;
        }
    }

    private void CleanupLevelSets() {
        int i = 0;
        // After each removal the scan restarts at index 0, so no element is skipped; a removed set
        // is also dropped from setsHalfwayThrough.
        while(i < objectSets.Count) {
            ObjectSetData levelSet = objectSets[i];
            if(levelSet.t >= 1) {
                levelSet.Cleanup();
                setsHalfwayThrough.Remove(levelSet);
                objectSets.RemoveAt(i);
                i=0;
            } else {
                i++;
            }
        }
    }
    
    /// <summary>
    /// Both scrolling and queued sets return their objects and parents to the pool, leaving no sets
    /// at all.
    /// </summary>
    private void CleanupAllSets() {
        foreach(ObjectSetData os in objectSets) {
            os.Cleanup();
        }
        objectSets.Clear();

        foreach(ObjectSetData os in queuedObjectSets) {
            os.Cleanup();
        }
        queuedObjectSets.Clear();
        setsHalfwayThrough.Clear();
    }

    public float GetCurrentScrollSpeed() {
        var baseScrollSpeed = difficultyManager.GetScrollSpeed();
        
        if(player.IsWearingSantaHat) {
            return fastScrollSpeed;
        }
        return baseScrollSpeed;
    }

    public float GetCurrentScrollSpeedSmooth() {
        return workingScrollSpeed * workingScrollSpeedMultiplier;
    }

    /// <summary>
    /// Only one multiplier transition runs at a time; a new request stops the old one and starts
    /// from whatever value it had reached.
    /// </summary>
    public void ChangeScrollSpeedMultiplier(float newMultiplier, float duration = 0) {
        if(scrollSpeedMultiplierCoroutine != null) {
            StopCoroutine(scrollSpeedMultiplierCoroutine);
        }
        scrollSpeedMultiplierCoroutine = StartCoroutine(changeScrollSpeedMultiplierCoroutine(newMultiplier, duration));
    }

    private IEnumerator changeScrollSpeedMultiplierCoroutine(float newMultiplier, float duration) {
        float timer = 0;
        float startMultiplier = workingScrollSpeedMultiplier;
        // Steps once per frame from the starting multiplier to the target; durations of 0.001 or
        // less jump straight to the target. E.g. going from 1 to 0 over 2 s gives about 0.5 after
        // 1 s.
        while(timer < duration && duration > .001f) {
            workingScrollSpeedMultiplier = Mathf.Lerp(startMultiplier, newMultiplier, timer / duration);
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        workingScrollSpeedMultiplier = newMultiplier;
    }

    private void PlayerMovementDetected() {
        playerHasMovedSinceLevelStart = true;
    }

    /// <summary>
    /// Every scrolling set flags the object, so its Cleanup will not return the object to the pool
    /// a second time.
    /// </summary>
    private void LevelObjectReturnedToPool(LevelObject obj) {
        foreach(ObjectSetData ogs in objectSets) {
            ogs.FlagLevelObjectAsRemoved(obj);
        }
    }
}

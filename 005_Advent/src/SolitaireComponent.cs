/*
 * Runs one solitaire game from the SolitaireEngine as a Unity scene object. Start copies the
 * serialized game type into the statics, loads a SolGame (restoring one held statically when
 * present), and builds one GameObject per stack placeholder and per card. Each FixedUpdate then
 * checks for a screen resize, handles key input and auto-play, eases card sprites toward the
 * targets that UpdateSprites computed, and detects a win or loss once. CreateSprites must run
 * before UpdateSprites and _animateSprites, because it attaches an object to every stack and card
 * and sizes the jitter seeds. UI actions such as undo, redo, hint, restart, forfeit and exit go
 * through public methods here, and most of them rebuild or re-target the sprites afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Advent.Core;

public class SolitaireComponent : MonoBehaviour {
    public string gameFile;

    /// <summary>
    /// Static, and assigned in Start from the serialized field, so it holds the value of whichever
    /// instance started last.
    /// </summary>
    static public SolitaireGame solitaireName = SolitaireGame.NOTASSIGNED;
    static public BonusCards bonusCardsStatus = BonusCards.OFF;
    /// <summary>
    /// Start throws an ArgumentException if this is left as NOTASSIGNED.
    /// </summary>
    [SerializeField] private SolitaireGame solitaireGame;
    [SerializeField] private BonusCards bonusType;

    public bool previewOnly;
    public UnityEngine.UI.Image previewArea;

    /// <summary>
    /// An alpha of 0 means no colour was chosen, and UpdateSprites then tints the card-back design
    /// overlay grey instead.
    /// </summary>
    public Color cardBackColor = new Color(1, 1, 1, 0);
    /// <summary>
    /// Set to false while pulseColorOfTopCardInStack is running and back to true when its last
    /// iteration ends.
    /// </summary>
    protected bool bonusCardColorPulseCompleted = true;

    /// <summary>
    /// When on, dragged runs trail and tilt behind the grabbed card, and settling cards wait for
    /// card.delayAnimation ticks before they move.
    /// </summary>
    public bool fancyDragging = true;
    /// <summary>
    /// When on, every card and placeholder gets a fixed rotation of up to ±3 degrees from
    /// _getJitter.
    /// </summary>
    public bool messyCards = true;
    /// <summary>
    /// Shadows are only shown under a dragged or selected run. The settle pass hides them again.
    /// </summary>
    public bool shadows = true;

    private int currentBackgroundColor = -1;
    /// <summary>
    /// Read from PlayerPrefs "cardcolor" (default 0) the first time CreateSprites runs while this
    /// is still -1.
    /// </summary>
    private int currentCardColor = -1;

    public UnityEngine.UI.Text movesText;
    public TMPro.TMP_Text timeText;
    public TMPro.TMP_Text scoreText;
    /// <summary>
    /// Scoring table that GetPointValueFromMoveType scans. Every move type that gets looked up must
    /// have an entry, or the lookup throws.
    /// </summary>
    public MovesAndScoreValue[] pointsAndMove;
    /// <summary>
    /// Multiplied by the Undo entry's points in ApplyUndoPenalty. NewGame and Restart reset it to
    /// 0.
    /// </summary>
    protected int undosUsed = 0;

    public TMPro.TMP_Text comboText;

    public GameObject gameResultPopup;
    public GameObject loseGamePopup;

    public ConfirmModal restartModal;
    public ConfirmModal exitModal;
    public ConfirmModal forfeitModal;

    public GameObject forfeitButton;
    /// <summary>
    /// Latches after CheckIfNoMovesAvailable first shows the lose popup, so the popup, the loss
    /// sound and the timer pause happen only once.
    /// </summary>
    public bool forfeitDetectedThisGame = false;

    /// <summary>
    /// Shared across instances. SaveGameState stores the game here, and RestoreGameState takes it
    /// and clears the slot, so a saved game is restored at most once.
    /// </summary>
    private static SolitaireEngine.SolGame gameState = null;

    /// <summary>
    /// Camera orthographic size divided by 5, so 1 at size 5. Scales the fan spacing, the shadow
    /// offset, the selection lift and the snap distance.
    /// </summary>
    private static float _orthoScale = 1.0f;
    /// <summary>
    /// Makes sure the games-played stat is counted once per game: on the first tick with history
    /// and no animation.
    /// </summary>
    private bool didIncrementGamePlayed;
    public TimeSpan gameTimeSpan;

    /// <summary>
    /// Countdown of FixedUpdate ticks. Each tick that is not animating uses one frame and tries one
    /// engine auto-play move.
    /// </summary>
    private int autoPlayFrames = 0;
    public SolitaireEngine.SolStack selectedStack = null;
    public SolitaireEngine.Card selectedCard = null;

    public SolitaireEngine.SolGame game = null;
    private StatsComponent statsComponent;

    private Sprite[] sprites;
    /// <summary>
    /// Maps card indices to entries in sprites. The code uses 52 for a face-down card, 53 for a
    /// stack placeholder, 54 for the back design overlay and 0 for the shadow.
    /// </summary>
    private SolitaireEngine.Cardset spriteIndices;

    /// <summary>
    /// Object created by Hint and destroyed by _removeHint. CreateSprites nulls it because it
    /// destroys all children anyway.
    /// </summary>
    private GameObject hintLine;
    /// <summary>
    /// Position in the filtered hint move list. Repeated Hint calls advance it, and while
    /// setHintIndexAtZero is true the next call restarts at 0.
    /// </summary>
    protected int hintIndex = 0;

    /// <summary>
    /// Last screen size seen. FixedUpdate compares it with Screen to detect a resize and rebuild.
    /// </summary>
    private float screenWidth = 100;
    private float screenHeight = 100;
    /// <summary>
    /// World-space height and width of the layout area, computed in CreateSprites from the camera
    /// and the aspect ratio.
    /// </summary>
    private float verticalSize = 0;
    private float horizontalSize = 0;
    /// <summary>
    /// Uniform sprite scale that fits the layout grid both across and down.
    /// </summary>
    private float cardScale = 0.5f;
    protected bool setHintIndexAtZero = true;

    /// <summary>
    /// True while any card is still easing toward its target. It blocks undo, redo and auto-play,
    /// and it disables the camera's 2D raycaster.
    /// </summary>
    private bool isAnimating = false;
    /// <summary>
    /// Ensures OnWin or OnLoss fires only once per game. CreateSprites clears it.
    /// </summary>
    private bool gameIsDone = false;
    /// <summary>
    /// Key debounce: after any key is held, input is ignored until every key has been released.
    /// </summary>
    private bool hasKeyDown = false;

    /// <summary>
    /// One value in [0,1) per child object, from a Rand reseeded with 1, so the messy-card
    /// rotations are the same on every rebuild.
    /// </summary>
    private float[] cardSeeds;

    /// <summary>
    /// Sorting bands: resting cards start at 100, while shadows, dragged runs and animating cards
    /// get large offsets so they draw above any resting card.
    /// </summary>
    private const int cardsSortingOrder = 100;
    private const int shadowSortingOrder = 5000;
    private const int dragSortingOrder = 6000;
    private const int animateSortingOrder = 7000;
    private const int hintSortingOrder = 8000;

    /// <summary>
    /// Added to (0,0,-10) to place the camera in Start.
    /// </summary>
    public Vector3 cameraOffset = new Vector3(0, 0.35f, 0);

    /// <summary>
    /// Scene loaded by back() through the LoaderManager.
    /// </summary>
    public string ReturnScene = "HomeInterior_Art";
    /// <summary>
    /// Passed to game.setClickVariables together with doubleClickOn in both Start and NewGame.
    /// </summary>
    public float maxTimeBetweenClick = 0.5f;
    public bool doubleClickOn = false;

    /// <summary>
    /// Controls whether the SolitaireStateCache loads state in Start and saves it when the scene is
    /// left.
    /// </summary>
    public bool ShouldSaveGameState;
    /// <summary>
    /// Static flag read by the next FixedUpdate, which plays the new-game sound and clears the
    /// flag.
    /// </summary>
    public static bool PlayNewGameSound;

    public delegate void SolitaireGameAction();
    public event SolitaireGameAction OnGameWin;
    public event SolitaireGameAction OnGameLoss;
    public event SolitaireGameAction OnGameForfeit;
    public event SolitaireGameAction OnNewGame;
    public event SolitaireGameAction OnUpdateGameStats;
    public event SolitaireGameAction OnCardSpriteAnimationCompleted;
    public event SolitaireGameAction OnUndo;
    public event SolitaireGameAction OnRedo;
    public event SolitaireGameAction OnSolitaireComponentStart;
    public event SolitaireGameAction OnLateUpdate;

    /// <summary>
    /// Overwritten by UpdateSprites in preview mode. UpdateSprites also declares a local with the
    /// same name, which is set from this field.
    /// </summary>
    private float previewScale = 0.6f;
    private float pulseTimer = 0;
    public Color pulseColor = Color.red;
    public Color pulseColorEnd = Color.white;
    public float pulseTime = 0.5f;
    /// <summary>
    /// Default delay in seconds before showEndGameCanvasGroup starts its fade.
    /// </summary>
    private float waitTimeWinModal = 1;
    /// <summary>
    /// Prefab that setUpHint instantiates once. The copy is reused for every hint highlight.
    /// </summary>
    public GameObject hintPulse;
    public float hintDuration = 3.0f;
    /// <summary>
    /// Red when no move exists and white otherwise. playHintAnimation applies it to the highlight
    /// sprite.
    /// </summary>
    private Color hintColor = Color.white;
    private GameObject hintInstantiate;

    /// <summary>
    /// The pending coroutine that hides the hint. A new hint stops it, so an older timer cannot
    /// hide the new highlight early.
    /// </summary>
    private Coroutine delayCall;

    /// <summary>
    /// Uses a Camera on the parent object when there is one, and otherwise falls back to
    /// Camera.main.
    /// </summary>
    Camera _getCamera() {
        Transform parentTransf = this.gameObject.transform.parent;
        if (parentTransf) {
            Camera cam = parentTransf.gameObject.GetComponent<Camera>();
            if (cam) {
                return cam;
            }
        }

        return Camera.main;
    }

    /// <summary>
    /// Does nothing until a game has been loaded.
    /// </summary>
    public void SetPointerUpEventsActive(bool enabled) {
        if (this.game != null) {
            this.game.enablePointerUpCardSelection = enabled;
        }
    }

    void Start() {
        // The serialized choices are copied to the statics before the NOTASSIGNED check, so the
        // statics change even when Start then throws.
        solitaireName = this.solitaireGame;
        bonusCardsStatus = this.bonusType;
        this.statsComponent = this.gameObject.GetComponent<StatsComponent>();
        if (this.statsComponent == null) {
            this.statsComponent = this.gameObject.AddComponent<StatsComponent>();
        }

        if (solitaireName == SolitaireGame.NOTASSIGNED) {
            throw new ArgumentException("Game type must be assigned. Game type is currently NOTASSIGNED");
        }

        // Turns off 2D physics collisions between layer 1 and itself.
        Physics2D.IgnoreLayerCollision(1, 1);
        Camera cam = this._getCamera();
        cam.transform.position = new Vector3(0, 0, -10) + this.cameraOffset;

        _orthoScale = cam.orthographicSize / 5f;

        // Preview instances get no DragDropCardsComponent, so their cards cannot be dragged.
        if (!previewOnly) {
            this.gameObject.AddComponent<DragDropCardsComponent>();
        }

        // The design selector fills sprites and spriteIndices. CreateSprites indexes both, so the
        // selector is required.
        SolitaireCardDesignSelector selector = this.GetComponent<SolitaireCardDesignSelector>();
        if (selector != null) {
            selector.LoadCardDesigns(this, out this.sprites, out this.spriteIndices);
        } else {
            throw new MissingComponentException("No SolitaireCardDesignSelector added. Please add one as a component to this gameobject.");
        }

        // Fallback chain: the serialized gameFile, then PlayerPrefs "defaultGame", then
        // "klondike".
        string gameToLoad = this.gameFile;

        if (string.IsNullOrEmpty(gameToLoad)) {
            gameToLoad = PlayerPrefs.GetString("defaultGame", this.gameFile);
        }

        if (string.IsNullOrEmpty(gameToLoad)) {
            gameToLoad = "klondike";
        }
        // LoadGame may take the statically saved game instead of reading the file. Recalculate
        // then builds every sprite for whichever game is now set.
        this.LoadGame(gameToLoad);
        this.Recalculate();

        SolitaireStateCache cache = this.GetComponent<SolitaireStateCache>();
        // The cached state is loaded after the sprites exist and is then cleared, so it is not
        // applied again on a later Start.
        if (cache != null && this.ShouldSaveGameState) {
            cache.LoadGameStateFromCache();
            cache.ClearGameStateFromCache(solitaireGame);
        }

        gameResultPopup.SetActive(false);
        loseGamePopup.SetActive(false);
        // Creates the hint highlight in advance so the first Hint does not have to instantiate it.
        setUpHint();
        game.setClickVariables(maxTimeBetweenClick, doubleClickOn);
        OnSolitaireComponentStart?.Invoke();
    }

    protected void OnEnable() {
        // Listens for the navigator's pre-navigation event so an unfinished game can be cached
        // before the scene changes. OnDisable removes the listener.
        EventManager.instance.AddEventListener(SceneNavigator.PRENAVIGATION_EVENT, OnExitScene);
    }

    protected void OnDisable() {
        EventManager.instance.RemoveEventListener(SceneNavigator.PRENAVIGATION_EVENT, OnExitScene);
    }

    /// <summary>
    /// Finished games are not cached. Otherwise the state is saved only when a SolitaireStateCache
    /// exists and ShouldSaveGameState is set.
    /// </summary>
    void OnExitScene(object o) {
        if (this.game.IsWon() || this.game.IsLoss()) {
            return;
        }

        SolitaireStateCache cache = this.GetComponent<SolitaireStateCache>();
        if (cache != null && this.ShouldSaveGameState) {
            cache.SaveGameStateToCache();
        }
    }

    /// <summary>
    /// Records the file name first, so stats use it even when a saved game is restored instead of
    /// read.
    /// </summary>
    public void LoadGame(string file) {
        gameFile = file;
        if (this.RestoreGameState()) {
            return;
        }

        // Loads a TextAsset under Resources with any ".txt" removed, for example "klondike.txt"
        // becomes ".../games/klondike". If the asset is missing, the method returns and game keeps
        // its previous value.
        TextAsset text = Resources.Load<TextAsset>("Games/TriPeaks/games/" + file.Replace(".txt", ""));
        if (text == null) {
            return;
        }

        // The header is parsed first to find the game type, then the chosen SolGame subclass reads
        // the full text and deals.
        SolitaireEngine.GameInfo info = new SolitaireEngine.GameInfo();
        SolitaireEngine.Interpreter.ExtractGameInfo(info, text.text);
        this.game = this.InstantiateGameClass(file, info);
        this.game.LoadText(text.text);
        this.game.NewGame();
    }

    /// <summary>
    /// Virtual hook so a subclass can build a different SolGame for the same file and type.
    /// </summary>
    protected virtual SolitaireEngine.SolGame InstantiateGameClass(string file, SolitaireEngine.GameInfo gameInfo) {
        return SolitaireEngine.SolGame.InstantiateGame(file, gameInfo.type);
    }

    /// <summary>
    /// Builds one card object from three renderers: the face on the root, a child design overlay
    /// using sprite 54, and a child half-transparent black shadow using sprite 0. Both children
    /// start hidden. Later code reads them as GetComponentsInChildren indices 1 and 2, so their
    /// creation order matters. The CardComponent gets a blank stack and card here, and
    /// UpdateSprites binds the real ones.
    /// </summary>
    GameObject _createCardGameObject(SolitaireEngine.Card card, string name, int spriteIndex) {
        GameObject go = new GameObject(name);

        CardComponent cc = go.AddComponent<CardComponent>();
        cc.Init(this.game, new SolitaireEngine.SolStack(), new SolitaireEngine.Card(), 0);

        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = this.sprites[this.spriteIndices[spriteIndex]];
        cc.transform.parent = this.gameObject.transform;

        GameObject design = new GameObject(name + "_design");
        SpriteRenderer sr_design = design.AddComponent<SpriteRenderer>();
        sr_design.sprite = this.sprites[this.spriteIndices[54]];
        sr_design.transform.parent = sr.transform;
        sr_design.enabled = false;

        GameObject shadow = new GameObject(name + "_shadow");
        SpriteRenderer sr_shadow = shadow.AddComponent<SpriteRenderer>();
        sr_shadow.sprite = this.sprites[this.spriteIndices[0]];
        sr_shadow.transform.parent = sr.transform;
        sr_shadow.enabled = false;
        sr_shadow.color = new Color(0, 0, 0, 0.5f);

        return go;
    }

    public void CreateSprites() {
        SolitaireEngine.Utility.Log("CreateSprites");

        if (currentCardColor == -1) {
            currentCardColor = PlayerPrefs.GetInt("cardcolor", 0);
        }
        // The layout uses 90% of the camera height, and the width follows the screen aspect at
        // 98%. For example, size 5 at 1920x1080 gives 9 by about 15.7 world units.
        this.verticalSize = (float)(_getCamera().orthographicSize * 2.0) * 0.90f;
        this.horizontalSize = (float)(this.verticalSize * this.screenWidth / this.screenHeight) * 0.98f;
        SolitaireEngine.Utility.Log("(" + this.horizontalSize.ToString() + "," + this.verticalSize.ToString() + ")");

        // Fits the grid to width + 0.5 columns and height + 0.25 rows, then keeps the smaller
        // scale so cards fit in both directions.
        float xSize = this.horizontalSize / (this.game.width + 0.5f) / this.sprites[0].bounds.size.x;
        float ySize = this.verticalSize / (this.game.height + 0.25f) / this.sprites[0].bounds.size.y;
        this.cardScale = xSize < ySize ? xSize : ySize;

        // Destroy is deferred to the end of the frame, so the childCount used below for cardSeeds
        // still includes these old objects.
        for (int i = 0; i < this.transform.childCount; ++i) {
            Destroy(this.transform.GetChild(i).gameObject);
        }
        this.hintLine = null;

        // Each stack gets a darkened placeholder using sprite 53, hidden when noPlaceholder is
        // set. Each card gets its own object named after its index.
        foreach (SolitaireEngine.SolStack stack in this.game.stacks) {
            GameObject newCard = this._createCardGameObject(new SolitaireEngine.Card(), "placeholder", 53);
            stack.gameObject = newCard;
            SpriteRenderer placeholderSR = ((GameObject)stack.gameObject).GetComponent<SpriteRenderer>();
            placeholderSR.color = new Color(0.2f, 0.2f, 0.2f, 0.7f);

            if (stack.noPlaceholder) {
                placeholderSR.enabled = false;
            }

            foreach (SolitaireEngine.Card card in stack.cards) {
                int cardSpriteIndex = card.GetIndex();
                card.gameObject = this._createCardGameObject(card, "card_" + cardSpriteIndex.ToString(), cardSpriteIndex);
            }
        }

        this.isAnimating = false;
        this.gameIsDone = false;

        // Seeds are drawn from Rand reseeded with 1, so every rebuild produces the same sequence.
        this.cardSeeds = new float[this.transform.childCount];
        SolitaireEngine.Rand rand = new SolitaireEngine.Rand();
        rand.Reinitialise(1);
        for (int i = 0; i < this.transform.childCount; ++i) {
            this.cardSeeds[i] = (float)rand.NextDouble();
        }

        // Snaps every sprite straight to its layout position instead of animating it there.
        this.UpdateSprites(true);
    }

    public static float orthoScale {
        get { return _orthoScale; }
    }

    /// <summary>
    /// Centres column x in its cell. With horizontalSize 14 and width 7, each cell is 2 wide, so
    /// x=0 maps to -6 and x=6 maps to 6.
    /// </summary>
    float _layoutXtoScreen(float x) {
        return (x + 0.5f) * (this.horizontalSize / this.game.width) - (this.horizontalSize * 0.5f);
    }

    /// <summary>
    /// Row 0 is at the top. Portrait screens get two extra rows and a 0.25 shift down, and preview
    /// mode doubles that. In landscape with height 4 and verticalSize 9, y=0 maps to (2-0.6)*2.25 =
    /// 3.15.
    /// </summary>
    float _layoutYtoScreen(float y) {
        float height = (float)this.game.height;
        if (this.screenHeight > this.screenWidth) {
            height += 2.0f;
            y += 0.25f;
            if (previewOnly) {
                height += 2.0f;
                y += 0.25f;
            }
        }
        return ((height * 0.5f) - (y + 0.6f)) * (this.verticalSize / height);
    }

    Vector2 _layoutToScreen(Vector2 v) {
        return new Vector2(this._layoutXtoScreen(v.x), this._layoutYtoScreen(v.y));
    }

    /// <summary>
    /// Maps the seed at idx to a rotation between -3 and +3 degrees, for example seed 0.75 gives
    /// 1.5. Negative indices use seed 0, and idx must be less than the number of seeds.
    /// </summary>
    float _getJitter(int idx) {
        if (idx < 0) {
            idx = 0;
        }
        float rangeDegrees = 6.0f;
        return ((float)(rangeDegrees * this.cardSeeds[idx])) - (rangeDegrees * 0.5f);
    }

    /// <summary>
    /// Recomputes each card's target card.x and card.y, its sorting order, sprite and visibility.
    /// Card transforms are moved only when forcePositions is true, and otherwise _animateSprites
    /// eases them to the new targets.
    /// </summary>
    public void UpdateSprites(bool forcePositions = false) {
        if (forcePositions) {
            this.isAnimating = false;
        }

        foreach (SolitaireEngine.SolStack stack in this.game.stacks) {

            float previewScale = 1.0f;

            float xOffset = this._layoutXtoScreen(stack.x);
            float yOffset = this._layoutYtoScreen(stack.y);
            // Screen y of the layout's last row, (0.5 - 0.5*height) * verticalSize/height. For
            // height 4 and verticalSize 9 that is -3.375. A fan that reaches below it gets
            // compressed.
            float scrollThreshold = ((float)(game.height * 0.5f - ((float)game.height - 1f + 0.5f))) * (this.verticalSize / (float)game.height) - 0.0f;

            // In preview mode the preview image is hidden and used only as a frame. Its world
            // corners set the scale, for example 400/1000 wide and 500/1000 high gives 0.5*0.5 =
            // 0.25. The offsets are then scaled and moved to the frame's centre.
            if (previewOnly && previewArea) {
                UnityEngine.UI.Image previewAreaImage = previewArea.GetComponentInChildren<UnityEngine.UI.Image>();
                previewAreaImage.enabled = false;

                Vector3[] corners = { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
                previewAreaImage.rectTransform.GetWorldCorners(corners);
                float uiWidth = (corners[2].x - corners[0].x);
                float uiHeight = (corners[2].y - corners[0].y);
                float scaleFactorX = uiWidth / this.screenWidth;
                float scaleFactorY = uiHeight / this.screenHeight;
                this.previewScale = scaleFactorX;
                if (this.previewScale < scaleFactorY) {
                    this.previewScale = scaleFactorY;
                    this.previewScale *= 0.5f;
                }
                previewScale = this.previewScale;

                xOffset *= previewScale;
                yOffset *= previewScale;
                xOffset += ((corners[0].x + uiWidth / 2.0f) / this.screenWidth) * this.horizontalSize - this.horizontalSize / 2.0f;
                yOffset += ((corners[0].y + uiHeight / 2.0f) / this.screenHeight) * this.verticalSize - this.verticalSize / 2.0f;
            }

            GameObject go = (GameObject)stack.gameObject;
            // A stack without an object ends the whole update, not just this stack.
            if (!go) {
                return;
            }

            CardComponent cardComponent = go.GetComponent<CardComponent>();
            SpriteRenderer go_sr = go.GetComponent<SpriteRenderer>();

            go_sr.transform.position = new Vector3(xOffset, yOffset, 0.0f);
            go_sr.transform.localScale = new Vector3(this.cardScale * previewScale, this.cardScale * previewScale, this.cardScale * previewScale);
            // Base sort order per stack is 100 + x + y*width*104. For width 7 and a stack at (2,1)
            // that gives 830, and its cards take the next odd slots.
            go_sr.sortingOrder = cardsSortingOrder + (int)(stack.x + stack.y * this.game.width * 104f);

            if (stack.hidden) {
                go_sr.enabled = false;
            }
            if (this.messyCards) {
                go_sr.transform.rotation = Quaternion.AngleAxis(_getJitter(stack.id), Vector3.forward);
            }

            // The placeholder's component is bound to the stack with a blank card placed at the
            // stack origin.
            cardComponent.Init(this.game, stack, new SolitaireEngine.Card(), 0);
            cardComponent.card.x = xOffset;
            cardComponent.card.y = yOffset;

            // visCount counts cards laid so far, xRandom is the running fan offset, and
            // cardDistance is the spacing factor that shrinks when a fan runs off the bottom.
            int visCount = 0;
            float xRandom = 0;
            float cardDistance = 1.0f;
            bool isTalon = stack.GetType() == typeof(SolitaireEngine.Talon);

            int sortOrder = go_sr.sortingOrder + 1;
            for (int cardChildCount = 0; cardChildCount < stack.Count; cardChildCount++) {
                SolitaireEngine.Card card = stack[cardChildCount];
                float xOffsetOrientation = 0;
                float yOffsetShowCount = 0;

                bool visible = true;
                yOffsetShowCount = ((-xRandom * 0.45f) * cardDistance);
                int showCards = stack.showCards;
                // A showCards of -1 or 0 is treated as 26. Cards up to index Count-showCards pile
                // at the stack origin, and only the last three of that pile are enabled. For Count
                // 10 and showCards 3, indices 5 to 7 show on the pile and 8 and 9 fan out.
                if (showCards == -1 || showCards == 0) {
                    showCards = 26;
                }
                if (showCards != -1 &&
                    visCount < stack.Count &&
                    visCount <= stack.Count - showCards) {

                    yOffsetShowCount = 0;
                    xRandom = 0;
                    visible = (visCount > (stack.Count - ((int)showCards) - 3));
                }

                // Horizontal stacks fan along x by 0.35 per step, and their cards share the
                // stack's y.
                if (stack.orientation == SolitaireEngine.StackOrientation.Horizontal) {
                    xOffsetOrientation = (xRandom * 0.35f);
                    yOffsetShowCount = 0.0f;
                }

                // If this card would fall below scrollThreshold, the spacing shrinks by 0.01, down
                // to a floor of 0.5, and the running counters reset so the following cards are
                // laid out again more tightly.
                if ((yOffset + yOffsetShowCount) < scrollThreshold && cardDistance > 0.5f) {
                    cardDistance -= 0.01f;
                    cardChildCount = 0;
                    xRandom = 0;
                    visCount = 0;
                }

                // A talon shows only the cards laid before its running offset passes 1.
                if (isTalon && xRandom > 1f) {
                    visible = false;
                }

                // Face-down cards step the fan by 0.65 and face-up cards by 1, both scaled by
                // orthoScale.
                if (!card.open) {
                    xRandom += 0.65f * _orthoScale;
                } else {
                    xRandom += 1f * _orthoScale;
                }

                GameObject spriteRendererGo = (GameObject)card.gameObject;
                if (!spriteRendererGo) {
                    break;
                }

                CardComponent cardComp = spriteRendererGo.GetComponent<CardComponent>();
                SpriteRenderer cardSpriteRenderer = cardComp.GetComponent<SpriteRenderer>();
                card.x = xOffset + xOffsetOrientation;
                card.y = yOffset + yOffsetShowCount;

                // Without forcePositions only the targets change, and _animateSprites moves the
                // transform.
                if (forcePositions) {
                    cardSpriteRenderer.transform.position = new Vector3(card.x, card.y, 0.0f);
                }

                cardSpriteRenderer.transform.localScale = new Vector3(this.cardScale * previewScale, this.cardScale * previewScale, this.cardScale * previewScale);
                // Each card uses two sort slots: the card itself and its design overlay at +1.
                cardSpriteRenderer.sortingOrder = sortOrder;
                sortOrder += 2;

                // Face-down cards show sprite 52, and the design overlay below is enabled only for
                // them.
                int spriteIndex = card.open ? this.spriteIndices[card.GetIndex()] : this.spriteIndices[52];
                cardSpriteRenderer.sprite = this.sprites[spriteIndex];
                cardSpriteRenderer.enabled = visible;

                if (this.messyCards) {
                    cardSpriteRenderer.transform.rotation = Quaternion.AngleAxis(_getJitter(card.GetIndex()), Vector3.forward);
                } else {
                    cardSpriteRenderer.transform.rotation = Quaternion.identity;
                }

                // Index 0 is the card's own renderer. Indices 1 and 2 are the design overlay and
                // the shadow, in the order _createCardGameObject adds them.
                SpriteRenderer[] sr_array = spriteRendererGo.GetComponentsInChildren<SpriteRenderer>();
                SpriteRenderer gc_sr = sr_array[1];
                gc_sr.sortingOrder = cardSpriteRenderer.sortingOrder + 1;
                gc_sr.enabled = visible && !card.open;

                if (cardBackColor.a != 0) {
                    gc_sr.color = cardBackColor;
                } else { // if no card back color was set, make it gray
                    gc_sr.color = Color.grey;
                }

                sr_array = spriteRendererGo.GetComponentsInChildren<SpriteRenderer>();
                SpriteRenderer shadowSpriteRenderer = sr_array[2];
                shadowSpriteRenderer.enabled = false;

                // Binds the card's component to its real stack, card and position in the stack.
                cardComp.Init(this.game, stack, card, cardChildCount);

                visCount++;
            }
        }
    }

    /// <summary>
    /// Snapshots the screen size before rebuilding, which stops FixedUpdate from seeing the same
    /// resize again.
    /// </summary>
    public void Recalculate() {
        this.screenWidth = Screen.width;
        this.screenHeight = Screen.height;
        this.CreateSprites();
    }

    /// <summary>
    /// Takes the statically saved game, if any, and clears the slot, so later loads read from file
    /// again.
    /// </summary>
    public bool RestoreGameState() {
        if (gameState == null) {
            return false;
        }
        this.game = gameState;
        gameState = null;
        return true;
    }

    /// <summary>
    /// The hint object is removed before the current game is stored for a later RestoreGameState.
    /// </summary>
    public void SaveGameState() {
        this._removeHint();
        gameState = this.game;
    }

    /// <summary>
    /// Per-tick order: resize check, keys, one auto-play step, animation, one-time win or loss
    /// check, games-played stat, text fields, then the queued new-game sound.
    /// </summary>
    void FixedUpdate() {
        if (this.screenWidth != Screen.width || this.screenHeight != Screen.height) {
            this.Recalculate();
        }

        this._getKeyInput();

        // Auto-play waits until animation stops, so each move lands before the next one is tried.
        if (this.autoPlayFrames > 0 && !this.isAnimating) {
            this.autoPlayFrames--;
            if (this.game.CanAutoPlay() && this.game.AutoPlay()) {
                SoundEffectsComponent.PlayEffect(SoundEffect.MoveCard);
            }
        }

        this._animateSprites();

        if (this.game.IsWon() && !this.gameIsDone) {
            this.gameIsDone = true;
            this.OnWin();
        } else if (this.game.IsLoss() && !this.gameIsDone) {
            this.gameIsDone = true;
            this.OnLoss();
        }

        // A game counts as played once history has its first entry and the cards have settled.
        if (!this.isAnimating && !didIncrementGamePlayed && game.history.Count > 0) {
            didIncrementGamePlayed = true;
            this.statsComponent.IncrementGamesPlayed(this.gameFile);
        }

        this._updateGameStats();

        if (PlayNewGameSound) {
            SoundEffectsComponent.PlayEffect(SoundEffect.NewGame);
            PlayNewGameSound = false;
        }
    }

    /// <summary>
    /// Lets listeners run after every Update in the frame.
    /// </summary>
    void LateUpdate() {
        this.OnLateUpdate?.Invoke();
    }

    /// <summary>
    /// Pulses every renderer of the stack's top card: during the first half of pulseTime the colour
    /// goes from pulseColorEnd to pulseColor, and during the second half it goes back. For
    /// pulseTime 0.5, at 0.125 s the colour is halfway to pulseColor. An empty stack does nothing.
    /// </summary>
    public IEnumerator pulseColorOfTopCardInStack(SolitaireEngine.SolStack stack, float pulseTime, Color pulseColor, Color pulseColorEnd, int iterations = 1) {
        if (stack.Count > 0) {
            bonusCardColorPulseCompleted = false;
            SolitaireEngine.Card card = stack[stack.Count - 1];
            SpriteRenderer[] rends = (card.gameObject as GameObject).GetComponentsInChildren<SpriteRenderer>();

            if (rends.Length < 0) {
                yield break;
            }

            float timer = 0.0f;

            while (iterations-- > 0) {
                while (timer < pulseTime) {
                    timer += Time.deltaTime;
                    float pulsePercent = timer / pulseTime;
                    foreach (SpriteRenderer sr in rends) {
                        if (sr == null) {
                            continue;
                        }
                        if (pulsePercent < 0.5f) {
                            sr.color = Color.Lerp(pulseColorEnd, pulseColor, Mathf.InverseLerp(0, 0.5f, pulsePercent));
                        } else {
                            sr.color = Color.Lerp(pulseColor, pulseColorEnd, Mathf.InverseLerp(0.5f, 1, pulsePercent));
                        }
                    }
                    yield return null;
                }
                // The timer resets so that each iteration runs one full pulse.
                timer = 0.0f;
            }
            bonusCardColorPulseCompleted = true;
        }
    }

    /// <summary>
    /// Creates the highlight only once, and its sortingOrder puts it at the animating band.
    /// </summary>
    void setUpHint() {
        if (this.hintInstantiate != null) {
            return;
        }

        hintInstantiate = GameObject.Instantiate(hintPulse);
        hintInstantiate.GetComponent<SpriteRenderer>().sortingOrder = animateSortingOrder;
        hintInstantiate.SetActive(false);
    }

    /// <summary>
    /// Highlights the object of the card the hint move would take.
    /// </summary>
    void playHintAnimation(SolitaireEngine.Move move) {
        Transform fromStack = ((GameObject)move.fromStack[move.cardIndex].gameObject).transform;
        playHintAnimation(fromStack);
    }

    /// <summary>
    /// The highlight is parented to the target so it follows it. Parents are card objects that
    /// CreateSprites destroys, and the Unity null check below then re-creates the highlight.
    /// </summary>
    void playHintAnimation(Transform transf) {
        if (delayCall != null) {
            this.StopCoroutine(delayCall);
        }

        if (this.hintInstantiate == null) {
            setUpHint();
        }

        hintInstantiate.SetActive(true);
        hintInstantiate.transform.SetParent(transf);
        hintInstantiate.transform.position = transf.position;
        hintInstantiate.transform.rotation = Quaternion.identity;
        hintInstantiate.transform.localScale = Vector3.one;
        SpriteRenderer sr = hintInstantiate.GetComponent<SpriteRenderer>();
        if (sr != null) {
            sr.color = hintColor;
        }

        // Hides the highlight after hintDuration seconds unless a newer hint stops this coroutine
        // first.
        delayCall = StartCoroutine(ExecuteAfterTime(hintDuration, () => {
            if (this.hintInstantiate != null) {
                this.hintInstantiate.SetActive(false);
            }
        }));
    }

    /// <summary>
    /// Runs task once after time seconds of scaled game time.
    /// </summary>
    private IEnumerator ExecuteAfterTime(float time, System.Action task) {
        yield return new WaitForSeconds(time);

        // Code to execute after the delay for hint highlight
        task();
    }

    /// <summary>
    /// The clock stops updating once the game is won or lost. The format prints only minutes and
    /// seconds, so 1:02:05 shows as "02:05". scoreText has no null guard, so it must be assigned.
    /// </summary>
    void _updateGameStats() {
        if (this.movesText != null) {
            this.movesText.text = this.game.Moves.ToString();
        }

        if (this.timeText != null && !this.game.IsWon() && !this.game.IsLoss()) {
            gameTimeSpan = TimeSpan.FromSeconds(this.game.UpdateTime(Time.time));
            string format = "{1:D2}:{2:D2}";
            this.timeText.text = string.Format(format, gameTimeSpan.Hours, gameTimeSpan.Minutes, gameTimeSpan.Seconds, gameTimeSpan.Milliseconds);
        }

        this.scoreText.text = this.game.score.ToString();

        this.OnUpdateGameStats?.Invoke();
    }

    /// <summary>
    /// Gives auto-play four non-animating ticks, one move attempt each.
    /// </summary>
    public void TriggerAutoPlay() {
        this.autoPlayFrames = 4;
    }

    /// <summary>
    /// Three cases each tick. With no drag and a graphics update requested, targets are recomputed.
    /// While a card is dragged or selected, its run is lifted and made to follow. Otherwise cards
    /// ease toward their targets until all of them arrive.
    /// </summary>
    void _animateSprites() {
        if (this.game == null) {
            return;
        }

        Vector3 shadowOffset = new Vector3(0.05f * _orthoScale, -(0.05f) * _orthoScale, 0.0f);
        if (DragDropCardsComponent.DraggedInstance == null && this.game.RequiresGraphicsUpdate()) {
            this.isAnimating = true;
            this.UpdateSprites();
        } else if (DragDropCardsComponent.DraggedInstance != null || CardComponent.SelectedInstance != null) {
            this._removeHint();
            this.isAnimating = true;

            bool selectedOnly = CardComponent.SelectedInstance != null;

            CardComponent senderCardComponent;
            float sendingCardIndex = 0;
            Vector3 previousPos = new Vector3();
            SolitaireEngine.Card previousCard = null;

            if (DragDropCardsComponent.DraggedInstance != null) {
                senderCardComponent = DragDropCardsComponent.DraggedInstance.GetComponent<CardComponent>();
            } else {
                senderCardComponent = CardComponent.SelectedInstance.GetComponent<CardComponent>();
                // A selected card eases 25% per tick toward a spot 0.2*orthoScale up and to the
                // left of its target.
                float selectionOffset = 0.2f * _orthoScale;
                SpriteRenderer go_sr = CardComponent.SelectedInstance.GetComponent<SpriteRenderer>();
                Vector3 pos = go_sr.transform.position;
                go_sr.transform.position = Vector3.Lerp(pos, new Vector3(senderCardComponent.card.x - selectionOffset, senderCardComponent.card.y + selectionOffset, 0), 0.25f);
            }

            SolitaireEngine.SolStack senderStack = senderCardComponent.stack;

            // The moving run is drawn from its stack's order plus 6000, above resting cards and
            // shadows.
            int sortOrder = ((Renderer)((GameObject)senderStack.gameObject).GetComponent<SpriteRenderer>()).sortingOrder;
            sortOrder += dragSortingOrder;

            for (int cardChildCount = 0; cardChildCount < senderStack.Count; cardChildCount++) {
                // Only the grabbed card and the cards above it in the stack move.
                if (cardChildCount >= (senderCardComponent.cardIndex)) {
                    SolitaireEngine.Card card = senderStack[cardChildCount];
                    Vector3 prevPos = Vector3.zero;

                    if (previousCard != null) {
                        prevPos = ((GameObject)previousCard.gameObject).GetComponent<CardComponent>().PreviousPosition();
                    }

                    GameObject cardGo = (card.gameObject as GameObject);
                    SpriteRenderer cardSpriteRenderer = cardGo.GetComponent<SpriteRenderer>();
                    cardSpriteRenderer.sortingOrder = sortOrder;
                    sortOrder += 2;
                    sendingCardIndex++;
                    Vector3 pos = cardSpriteRenderer.transform.position;
                    // Each follower waits 2 more settle ticks than the card before it, so a
                    // released run lands in sequence.
                    if (this.fancyDragging) { // draggedAnimation
                        card.delayAnimation = (cardChildCount - senderCardComponent.cardIndex) * 2;
                        cardGo.GetComponent<CardComponent>().AddPosition(pos);
                    }

                    // Followers sit 0.645*orthoScale below the previous card's recorded position.
                    // With fancyDragging they move half way there each tick, which makes the run
                    // trail.
                    if (prevPos != Vector3.zero) {
                        pos.x = prevPos.x;
                        pos.y = prevPos.y + (-0.645f * _orthoScale);

                        if (this.fancyDragging) {
                            cardSpriteRenderer.transform.position = Vector3.Lerp(cardSpriteRenderer.transform.position, pos, 0.5f);
                        } else {
                            cardSpriteRenderer.transform.position = pos;
                        }

                        // When dragging, but not for a tap-selection, cards tilt toward their
                        // movement by 15% per tick. The first follower also pulls the grabbed
                        // card's rotation toward its own.
                        if (this.fancyDragging && !selectedOnly) {
                            Vector3 smoothPrevPos = pos;
                            smoothPrevPos = Vector3.Lerp(previousPos, pos, 0.25f);
                            Vector3 direction = (previousPos - smoothPrevPos);
                            if (direction != Vector3.zero) {
                                Quaternion prevRotation = cardGo.transform.localRotation;
                                float targetRotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                                cardGo.transform.localRotation = Quaternion.Lerp(prevRotation, Quaternion.AngleAxis(targetRotation - 90, Vector3.forward), 0.15f);

                                if (cardChildCount == senderCardComponent.cardIndex + 1) {
                                    GameObject prevGameObject = (previousCard.gameObject as GameObject);
                                    Quaternion previousRotation = prevGameObject.transform.localRotation;
                                    prevGameObject.transform.localRotation = Quaternion.Lerp(previousRotation, cardGo.transform.rotation, 0.15f);
                                }
                            }
                        }
                    }

                    if (cardChildCount == senderCardComponent.cardIndex) {
                        previousPos = cardGo.transform.position;
                    }

                    SpriteRenderer shadowSpriteRenderer = cardGo.GetComponentsInChildren<SpriteRenderer>()[2];
                    shadowSpriteRenderer.sortingOrder = shadowSortingOrder;
                    shadowSpriteRenderer.transform.position = cardSpriteRenderer.transform.position + shadowOffset;
                    shadowSpriteRenderer.enabled = this.shadows;

                    previousCard = card;

                    // Rules that move a single card stop after the grabbed card.
                    if (senderCardComponent.stack.moveRule.singleCardOnly) {
                        break;
                    }
                }
            }
        } else {
            // When the engine has queued moves, this tick only marks the animation as started. The
            // next tick then runs the settle pass.
            if (!this.isAnimating && !this.previewOnly && this.game.HasQueuedMoves()) {
                this.isAnimating = true;
                return;
            }

            UnityEngine.EventSystems.Physics2DRaycaster camPhysicsRaycaster = this._getCamera().GetComponent<UnityEngine.EventSystems.Physics2DRaycaster>();
            if (camPhysicsRaycaster != null) {
                // Input raycasts stay disabled while cards are moving.
                camPhysicsRaycaster.enabled = !this.isAnimating;
            }

            if (this.isAnimating) {
                this._removeHint();
                float animationSpeed = 0.4f;

                // isAnimating is cleared here, and any card still away from its target sets it
                // again below.
                bool wasAnimating = this.isAnimating;
                this.isAnimating = false;
                List<SpriteRenderer> srList = new List<SpriteRenderer>();
                foreach (SolitaireEngine.SolStack stack in this.game.stacks) {
                    int sortOrder = ((Renderer)((GameObject)stack.gameObject).GetComponent<SpriteRenderer>()).sortingOrder + 1;
                    for (int cardChildCount = 0; cardChildCount < stack.Count; cardChildCount++) {
                        SolitaireEngine.Card card = stack[cardChildCount];
                        if (card.gameObject == null) {
                            break;
                        }

                        Transform go = (card.gameObject as GameObject).transform;

                        CardComponent cardComponent = go.gameObject.GetComponent<CardComponent>();

                        if (cardComponent == null || cardComponent.card.suit == SolitaireEngine.Suit.Unknown) {
                            continue;
                        }
                        SpriteRenderer[] cardGroupSR = cardComponent.GetComponentsInChildren<SpriteRenderer>();
                        SpriteRenderer lowerSR = cardGroupSR[1];
                        SpriteRenderer shadowSR = cardGroupSR[2];
                        shadowSR.enabled = false;

                        SpriteRenderer go_sr = cardComponent.GetComponent<SpriteRenderer>();
                        if (!go_sr || !go_sr.enabled) { continue; }
                        // Cards still counting down their drag stagger wait one more tick.
                        if (cardComponent.card.delayAnimation > 0 && this.fancyDragging) {
                            cardComponent.card.delayAnimation--;
                            continue;
                        }

                        if (this.messyCards) {
                            go_sr.transform.rotation = Quaternion.AngleAxis(_getJitter(cardComponent.card.GetIndex()), Vector3.forward);
                        }

                        // cardIndex / cardsSortingOrder is integer division, so z stays 0 for
                        // stacks of fewer than 100 cards.
                        Vector3 portraitTargetPos = new Vector3(cardComponent.card.x, cardComponent.card.y, (float)(cardComponent.cardIndex / cardsSortingOrder));
                        Vector3 currentPos = go_sr.transform.position;

                        go_sr.sortingOrder = sortOrder;
                        sortOrder += 2;
                        lowerSR.sortingOrder = go_sr.sortingOrder + 1;

                        // Cards away from their target are lifted by 7000 so they draw above
                        // resting cards during the move.
                        if (portraitTargetPos != go_sr.transform.position) {
                            go_sr.sortingOrder = go_sr.sortingOrder + animateSortingOrder;
                            lowerSR.sortingOrder = go_sr.sortingOrder + 1;
                            Vector3 distVector = portraitTargetPos - currentPos;
                            srList.Add(go_sr);
                            srList.Add(lowerSR);
                            // animationSpeed is declared outside the loop, so each moving card can
                            // change the speed used by the next one in the same tick. For example,
                            // a distance of 3 gives 0.9, times 0.95 for a stack of 5 or more gives
                            // 0.855. A distance of 0.3 caps the speed at 0.3, times 0.5 for a
                            // short stack gives 0.15.
                            if (distVector.magnitude > 1) {
                                animationSpeed = distVector.magnitude * 0.3f; // speeds up for large distances
                            } else {
                                if (animationSpeed > distVector.magnitude) {
                                    animationSpeed = distVector.magnitude; // slows down for small distances to ensure no overshooting
                                }
                            }
                            animationSpeed *= (stack.Count < 5 ? 0.5f : 0.95f);
                            Vector3 speed = distVector.normalized * animationSpeed;
                            float xDev = speed.x;        // x "wave" deviation
                            float yDev = speed.y;        // y "wave" deviation

                            // A card within 0.2*orthoScale of its target snaps there and does not
                            // keep the animation running.
                            if (distVector.magnitude < (0.2f * _orthoScale)) {
                                currentPos = portraitTargetPos; // snap card to target position if it's in close proximity
                            } else {
                                this.isAnimating = true;
                                Vector3 prevPos = currentPos;
                                currentPos.x += xDev;
                                currentPos.y += yDev;
                                currentPos.z = portraitTargetPos.z;                // fix z jitter by setting it to the target

                                if (this.fancyDragging) {
                                    // The direction is measured from a point 2*orthoScale below
                                    // the previous position, so it points mostly upward and the
                                    // tilt after subtracting 90 degrees stays small.
                                    prevPos.y -= 2 * _orthoScale;
                                    Vector3 direction = (currentPos - prevPos);
                                    if (direction != Vector3.zero) {
                                        Quaternion prevRotation = go.gameObject.transform.localRotation;
                                        float targetRotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                                        go.gameObject.transform.localRotation = Quaternion.Lerp(prevRotation, Quaternion.AngleAxis(targetRotation - 90, Vector3.forward), 0.15f);
                                    }
                                }
                            }

                            go_sr.transform.position = currentPos;
                            shadowSR.sortingOrder = shadowSortingOrder;
                            shadowSR.transform.position = go_sr.transform.position + shadowOffset;
                            shadowSR.enabled = false;
                        }
                    }
                }
                // When the last card arrives, every card snaps exactly into place and listeners
                // are told the animation finished.
                if (wasAnimating && !this.isAnimating) {
                    this.UpdateSprites(true);
                    OnCardSpriteAnimationCompleted?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Clears the per-game counters before the engine deals with the given seed, then rebuilds and
    /// snaps every sprite.
    /// </summary>
    public void NewGame(int seed = 0) {
        this.didIncrementGamePlayed = false;

        this.autoPlayFrames = 0;
        this.undosUsed = 0;

        this.game.NewGame(seed);
        this.CreateSprites();
        this.UpdateSprites(true);

        this.gameResultPopup.SetActive(false);
        this.loseGamePopup.SetActive(false);

        this.OnNewGame?.Invoke();

        this.pulseTimer = 10000f;

        setUpHint();

        game.setClickVariables(maxTimeBetweenClick, doubleClickOn);
    }

    public void RestartOnClickNeedConfirm() {
        if (this.loseGamePopup || this.gameResultPopup) {
            this.gameResultPopup.SetActive(false);
            this.loseGamePopup.SetActive(false);
        }

        // Confirming starts a new game and queues the new-game sound, and cancelling does nothing.
        this.restartModal.SetupModal(() => { this.NewGame(); PlayNewGameSound = true; }, () => { });
        restartModal.showModal();
    }

    public void ExitOnClickNeedConfirm() {
        if (this.loseGamePopup || this.gameResultPopup) {
            this.gameResultPopup.SetActive(false);
            this.loseGamePopup.SetActive(false);
        }

        // Confirming leaves to ReturnScene through back().
        this.exitModal.SetupModal(() => { this.back(); }, () => { });
        exitModal.showModal();
    }

    public void ShowForfeitGameModal() {
        if (this.loseGamePopup || this.gameResultPopup) {
            this.gameResultPopup.SetActive(false);
            this.loseGamePopup.SetActive(false);
        }

        // The forfeit modal is optional, and without one this only hides the popups.
        if (this.forfeitModal == null) {
            return;
        }

        this.forfeitModal.SetupModal(() => { this.ForfeitGame(); }, () => { });
        forfeitModal.showModal();
    }

    /// <summary>
    /// Shows the result popup at full opacity. Without any OnGameForfeit listener, a new game
    /// starts at once.
    /// </summary>
    public void ForfeitGame() {
        this.gameResultPopup.SetActive(true);
        this.gameResultPopup.GetComponent<CanvasGroup>().alpha = 1;
        this.loseGamePopup.SetActive(false);

        if (OnGameForfeit != null) {
            OnGameForfeit();
        } else {
            NewGame();
        }
    }

    public void Undo() {
        // Pending auto-play is cancelled even when one of the guards below rejects the undo.
        this.autoPlayFrames = 0;
        if (isAnimating) {
            return;
        }

        if (this.game.HasQueuedMoves()) {
            return;
        }

        if (this.game.IsWon()) {
            return;
        }

        if (this.game.IsLoss()) {
            return;
        }

        // A successful undo rebuilds every sprite and hides any end popups.
        if (this.game.Undo()) {
            this.CreateSprites();
            this.gameResultPopup.SetActive(false);
            this.loseGamePopup.SetActive(false);

            SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.Undo);

            this.OnUndo?.Invoke();
        }
    }

    /// <summary>
    /// Same guards as Undo, but pending auto-play is left running.
    /// </summary>
    public void Redo() {
        if (isAnimating) {
            return;
        }

        if (this.game.HasQueuedMoves()) {
            return;
        }

        if (this.game.IsWon()) {
            return;
        }

        if (this.game.IsLoss()) {
            return;
        }

        if (this.game.Redo()) {
            this.CreateSprites();
            SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.Redo);
            this.OnRedo?.Invoke();
        }
    }

    /// <summary>
    /// Destroys only the hint object. The pulse highlight is left to its own timer.
    /// </summary>
    void _removeHint() {
        if (this.hintLine != null) {
            Destroy(this.hintLine);
            this.hintLine = null;
        }
    }

    public void Hint() {
        if (this.game.IsWon()) {
            return;
        }

        if (DragDropCardsComponent.DraggedInstance != null || CardComponent.SelectedInstance != null) {
            return;
        }

        // Asks the engine's solver for every currently legal move.
        List<SolitaireEngine.Move> moves = this.game.solver.FindMoves();


        // With no moves, the first stack pulses red and the fail sound plays.
        if (moves.Count == 0) {
            Transform fromStack = ((GameObject)this.game.stacks[0].gameObject).transform;
            hintColor = Color.red;
            this.playHintAnimation(fromStack);
            SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.MoveCardFail);
        } else {
            SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.Hint);
            this._removeHint();
            GameObject lineRenderer = new GameObject("line");
            lineRenderer.transform.SetParent(this.gameObject.transform);
            Sprite lineSprite = Resources.Load<Sprite>("Images/TriPeaks/hintArrow");

            List<SolitaireEngine.Move> temp = new List<SolitaireEngine.Move>();
            bool wasteExists = false;

            // Moves from solver prediction stacks are kept only if they are not the waste's
            // current top card, and at most one such move is kept. All other moves are kept.
            foreach (SolitaireEngine.Move move in moves) {
                if (move.fromStack is SolitaireEngine.SolverPredictionSolStack) {
                    SolitaireEngine.SolverPredictionSolStack s = (SolitaireEngine.SolverPredictionSolStack)move.fromStack;
                    if (!(s.referencedStack is SolitaireEngine.Waste) || move.fromStack[move.cardIndex] != game.FindStack<SolitaireEngine.Waste>().TopCard()) {
                        if (!wasteExists) {
                            temp.Add(move);
                            wasteExists = true;
                        }
                    }
                } else {
                    temp.Add(move);
                }
            }

            moves = temp;

            // If filtering left nothing, the first stack pulses white and the new object is still
            // stored so _removeHint can destroy it.
            if (moves.Count == 0) {
                hintColor = Color.white;
                this.playHintAnimation(((GameObject)this.game.stacks[0].gameObject).transform);
                this.hintLine = lineRenderer;
                return;
            }

            // The first hint after a reset shows move 0. Later hints step through the list modulo
            // its length, so with 3 moves the order is 0, 1, 2, 0.
            if (this.setHintIndexAtZero) {
                this.hintIndex = 0;
                this.setHintIndexAtZero = false;
            } else {
                this.hintIndex = (this.hintIndex + 1) % moves.Count;
            }

            SolitaireEngine.Move move2 = moves[this.hintIndex];
            hintColor = Color.white;
            // Prediction moves have no card on the table, so the first stack is highlighted in
            // their place.
            if (moves.Count == 0 || moves[this.hintIndex].fromStack as SolitaireEngine.SolverPredictionSolStack != null) {
                Transform fromStack = ((GameObject)this.game.stacks[0].gameObject).transform;
                this.playHintAnimation(fromStack);
            } else {
                this.playHintAnimation(move2);
            }
            SolitaireEngine.Card fromCard = move2.fromStack.CardAt(move2.cardIndex);
            SolitaireEngine.Card toCard = move2.toStack.TopCard();

            Vector3 fromPos = ((GameObject)fromCard.gameObject).transform.position;
            GameObject toGameObject = (GameObject)toCard.gameObject;
            // If the target's top card has no object, the target stack's placeholder is used for
            // its position.
            if (toGameObject == null) {
                toGameObject = (GameObject)move2.toStack.gameObject;
            }
            Vector3 toPos = toGameObject.transform.position - fromPos;

            this.hintLine = lineRenderer;
        }
    }

    /// <summary>
    /// Plays the deal sound and re-targets the sprites only if the engine accepted the reshuffle.
    /// The sprites then animate instead of snapping.
    /// </summary>
    public bool ReshuffleAndDeal() {
        if (!this.game.ReshuffleAndDeal()) {
            return false;
        }

        SoundEffectsComponent.PlayEffect(SoundEffect.Deal);

        this.UpdateSprites();

        return true;
    }

    /// <summary>
    /// The run from cardIndex upward is checked against the target's build rule first. Either way,
    /// the targets are recomputed so the animation pass moves the cards to wherever they now
    /// belong.
    /// </summary>
    public bool MoveAndBuild(SolitaireEngine.SolStack from, int cardIndex, SolitaireEngine.SolStack to) {
        SolitaireEngine.Stack cards = from.CardsAt(cardIndex);

        if (this.game.CanBuild(to, cards, from)) {
            this.game.MoveAndBuild(from, cardIndex, to);
            this.UpdateSprites();
            return true;
        }

        SoundEffectsComponent.PlayEffect(SoundEffect.MoveCardFail);

        this.UpdateSprites();

        return false;
    }

    /// <summary>
    /// Restarts the same deal in the engine and rebuilds every sprite, clearing the games-played
    /// flag and the undo count.
    /// </summary>
    public void Restart() {
        didIncrementGamePlayed = false;
        undosUsed = 0;
        this.game.Restart();
        this.CreateSprites();
    }

    /// <summary>
    /// Key shortcuts act only on the first tick after all keys were released. A undoes, B redoes
    /// and C reshuffles, calling the engine directly without the checks in Undo and Redo.
    /// </summary>
    void _getKeyInput() {
        if (this.hasKeyDown) {
            if (!Input.anyKey) {
                this.hasKeyDown = false;
            }
            return;
        }
        this.hasKeyDown = Input.anyKey;

        if (Input.GetKeyDown(KeyCode.A)) {
            if (this.game.Undo()) {
                this.CreateSprites();
            }
        }
        if (Input.GetKeyDown(KeyCode.B)) {
            if (this.game.Redo()) {
                this.CreateSprites();
            }
        }
        if (Input.GetKeyDown(KeyCode.C)) {
            this.game.ReshuffleAndDeal();
        }
    }

    /// <summary>
    /// Loads ReturnScene as the only next scene.
    /// </summary>
    public void back() {
        LoaderSettings settings = new LoaderSettings();
        settings.nextScenes = new string[] { this.ReturnScene };
        LoaderManager.instance.Load(settings);
    }

    /// <summary>
    /// Records the win in the stats, then shows the result popup with its delayed fade unless a
    /// TripeaksTutorial reports an active tutorial. OnGameWin is raised in both cases.
    /// </summary>
    public virtual void OnWin() {
        this.game.IsWon();
        this.statsComponent.IncrementGamesWon(this.gameFile);
        SolitaireEngine.Utility.Log("Hey this is where we call cloudscriot for the win!");

        bool shouldDisplayGameOverModal = true;

        TripeaksTutorial tutorialComponent = FindObjectOfType<TripeaksTutorial>();

        if (tutorialComponent != null && tutorialComponent.tutorialActive) {
            shouldDisplayGameOverModal = false;
        }

        if (shouldDisplayGameOverModal) {
            this.gameResultPopup.SetActive(true);
            StartCoroutine(this.showEndGameCanvasGroup(this.gameResultPopup.GetComponent<CanvasGroup>()));
            this.loseGamePopup.SetActive(false);
            SoundEffectsComponent.PlayEffect(SoundEffect.Win);
        }

        this.OnGameWin?.Invoke();
    }

    /// <summary>
    /// Only raises OnGameLoss. The lose popup is shown by CheckIfNoMovesAvailable.
    /// </summary>
    public virtual void OnLoss() {
        this.OnGameLoss?.Invoke();
    }

    /// <summary>
    /// Starts the group transparent, waits waitTimeWinModal or the override, then uses DOTween to
    /// fade it in over 1 second or the override. On a won game, the particle sequencers play one
    /// second later.
    /// </summary>
    public IEnumerator showEndGameCanvasGroup(CanvasGroup cg, float waitTimeOverride = -1, float fadeDurationOverride = -1) {
        cg.alpha = 0;
        if (waitTimeOverride < 0) {
            yield return new WaitForSeconds(waitTimeWinModal);
        } else {
            yield return new WaitForSeconds(waitTimeOverride);
        }
        var fadeDuration = fadeDurationOverride < 0 ? 1.0f : fadeDurationOverride;
        cg.DOFade(1, fadeDuration);
        if (this.game.IsWon()) {
            yield return new WaitForSeconds(1);
            games_particleSequencer[] sequencers = GameObject.FindObjectsOfType<games_particleSequencer>();
            foreach (games_particleSequencer cur in sequencers) {
                cur.PlayParticles();
            }
        }
    }

    /// <summary>
    /// Resumes the timer that CheckIfNoMovesAvailable paused when it showed the lose popup.
    /// </summary>
    public void HideGameOverModalPopup() {
        this.loseGamePopup.SetActive(false);
        UnpauseTimer();
    }

    public SolitaireGame GetSolitaireGame() {
        return solitaireGame;
    }

    /// <summary>
    /// Returns the static value, unlike GetSolitaireGame, which returns this instance's field.
    /// </summary>
    public BonusCards GetBonusCards() {
        return bonusCardsStatus;
    }

    public void OnDrawGizmos() {
    }
    /// <summary>
    /// Sets the engine's timePaused flag. Null-safe before a game is loaded.
    /// </summary>
    public void PauseTimer() {
        if (game != null) {
            game.timePaused = true;
        }
    }

    public void UnpauseTimer() {
        if (game != null) {
            game.timePaused = false;
        }
    }

    /// <summary>
    /// Only OpenTop moves score, using the TableauFaceUp entry, and the score never drops below 0.
    /// </summary>
    void AddPointsFlippingUp(SolitaireEngine.Move move) {
        if (move.moveType == SolitaireEngine.Move.MoveType.OpenTop) {
            game.score = Mathf.Max(0, game.score + GetPointValueFromMoveType(MovesAndScoreValue.cardMoveType.TableauFaceUp));
        }
    }

    /// <summary>
    /// Maps the four scoring stack pairs to a move type, and any other pair uses NoMove, which
    /// therefore needs its own entry. The score is clamped at 0, so a score of 10 with an entry of
    /// -15 ends at 0, not -5.
    /// </summary>
    void AddPointsByMoveType(SolitaireEngine.SolStack from, int cardIndex, SolitaireEngine.SolStack to) {
        MovesAndScoreValue.cardMoveType moveUp;

        if (from is SolitaireEngine.Waste && to is SolitaireEngine.Tableau) {
            moveUp = MovesAndScoreValue.cardMoveType.WasteToTableau;
        } else if (from is SolitaireEngine.Waste && to is SolitaireEngine.Foundation) {
            moveUp = MovesAndScoreValue.cardMoveType.WasteToFoundation;
        } else if (from is SolitaireEngine.Foundation && to is SolitaireEngine.Tableau) {
            moveUp = MovesAndScoreValue.cardMoveType.FoundationToTableau;
        } else if (from is SolitaireEngine.Tableau && to is SolitaireEngine.Foundation) {
            moveUp = MovesAndScoreValue.cardMoveType.TableauToFoundation;
        } else {
            moveUp = MovesAndScoreValue.cardMoveType.NoMove;
        }

        game.score = Mathf.Max(0, game.score + GetPointValueFromMoveType(moveUp));
    }

    void ResetHintIndex() {
        this.hintIndex = 0;
        this.setHintIndexAtZero = true;
    }

    /// <summary>
    /// Matches the from, index, to shape of a move callback and ignores its arguments.
    /// </summary>
    void ResetHintIndex(SolitaireEngine.SolStack from, int cardIndex, SolitaireEngine.SolStack to) {
        this.ResetHintIndex();
    }

    /// <summary>
    /// When the game is not over and the solver finds no move, the lose popup, loss sound and timer
    /// pause happen once per game, while the forfeit button is shown on every such check. If a move
    /// exists, the button is hidden.
    /// </summary>
    void CheckIfNoMovesAvailable() {
        if (!game.IsWon() && !game.IsLoss() && game.solver.FindMoves().Count == 0) {
            if (!forfeitDetectedThisGame) {
                this.gameResultPopup.SetActive(false);
                this.loseGamePopup.SetActive(true);
                this.StartCoroutine(showEndGameCanvasGroup(this.loseGamePopup.GetComponent<CanvasGroup>()));
                SoundEffectsComponent.PlayEffect(SoundEffect.Loss);
                forfeitDetectedThisGame = true;
                this.PauseTimer();
            }
            forfeitButton.SetActive(true);
        } else {
            forfeitButton.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the points of the first entry matching the move type, and throws an
    /// ArgumentException if there is none.
    /// </summary>
    public int GetPointValueFromMoveType(MovesAndScoreValue.cardMoveType move) {
        foreach (MovesAndScoreValue m in pointsAndMove) {
            if (move == m.move) {
                return m.points;
            }
        }
        throw new ArgumentException("This move type is invalid");
    }

    /// <summary>
    /// Applies the Undo entry times the total undo count in one step. For example, -5 times 3 undos
    /// with a score of 10 gives 0 after clamping.
    /// </summary>
    public void ApplyUndoPenalty() {
        game.score = Mathf.Max(0, game.score + GetPointValueFromMoveType(MovesAndScoreValue.cardMoveType.Undo) * undosUsed);
    }

    /// <summary>
    /// Serializable so the scoring table can be edited in the Inspector as pointsAndMove.
    /// </summary>
    [System.Serializable]
    public struct MovesAndScoreValue {
        public cardMoveType move;
        public int points;
        public enum cardMoveType {
            WasteToTableau, WasteToFoundation, TableauToFoundation, FoundationToTableau, TableauFaceUp, Undo, Win, NoMove
        }
    }
}

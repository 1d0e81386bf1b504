/*
 * Runs a drop-and-merge game. Input in Update drops the held piece, and that piece's first-hit
 * callback either sets up the next piece or starts the game-over check. Each piece's combine
 * callback replaces a pair with the next larger type, pushes nearby pieces away and adds score.
 * The shared canDrop flag gates every drop and is toggled by input, collisions, the game-over
 * check and the powerup handlers. When a piece is in the lose area, a coroutine waits for all
 * pieces to settle or leave, then either ends the game and saves high scores or resumes.
 */
using Advent.Core;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Games.SantaDrop
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField]
        private PieceDropper Dropper;
        [SerializeField]
        private float GameOverColliderCheckDelay = 0.4f;
        [SerializeField]
        private UIManager UIManager;
        [SerializeField]
        private Collider2D loseAreaCollider;

        [Header("Game Settings")]
        [SerializeField]
        private GameConfig gameConfig;

        [SerializeField]
        private float MergeImpulseForce = 10;

        /// <summary>
        /// Multiplies the new piece's collider radius to give the radius in which neighbours are
        /// pushed after a merge.
        /// </summary>
        [SerializeField]
        private float MergeImpulseForceRadiusFactor = 1;

        [Header("Powerups")]
        [SerializeField]
        private Powerup freePiecePowerup;
        [SerializeField]
        private Powerup destroyOnePowerup;
        [SerializeField]
        private int maxSelectablePiece = 5;

		[Header("Effects")]
		[SerializeField]
        private GameObject SparkleFX;

        [SerializeField]
        private float SparkFXYOffset = -0.63f;

        [SerializeField]
        private SpriteRenderer santaOverlay;

        [SerializeField]
        private float santaOverlayFadeTime = 0.5f;

        /// <summary>
        /// Tracks every live piece, the held one included; removals go through this list so later
        /// loops skip destroyed objects.
        /// </summary>
        private List<global::Advent.Games.SantaDrop.GamePiece> gamePieces;
        /// <summary>
        /// True only while a drop is allowed; it is cleared on a drop, on a lose-area warning, at
        /// game over and in destroy-one mode.
        /// </summary>
        private bool canDrop;

        /// <summary>
        /// Exclusive upper bound for random piece types; each merge can raise it by at most one, up
        /// to BiggestPieceToSpawn.
        /// </summary>
        private int currentBiggestFruitSpawn;
        /// <summary>
        /// Already drawn and shown as the next-piece icon; the following SetupNextGamePiece spawns
        /// it.
        /// </summary>
        private int nextGamePieceType;

        private int score;
        private int santas;
        /// <summary>
        /// Last touch position; each drag frame moves the dropper by the change since the previous
        /// frame.
        /// </summary>
        private Vector2 touchPositionStart;

        private string HighScoreKey = "SantaDrop_HighScore";
        private string HighScoreSantasKey = "SantaDrop_HighScoreSantas";

        /// <summary>
        /// OnPieceCombination passes the merged type and the new type; OnScoreUpdated passes score
        /// and santas.
        /// </summary>
        public static event Action<int, int> OnPieceCombination;
        public static event Action<int, int> OnScoreUpdated;
        public static event Action OnNewGame;
        public static event Action OnGameOver;
        public static event Action OnGameWarning;

        private void Start()
        {
            if (gameConfig == null) { return; }

            gamePieces = new List<global::Advent.Games.SantaDrop.GamePiece>();
            // The UI and powerups are wired before NewGame, which spawns the first piece and sets
            // the next-piece icon.
            UIManager.Init(this);

            if (freePiecePowerup != null)
            {
                freePiecePowerup.Init(this);
                freePiecePowerup.ActivatePowerup += SetupFreePiece;
            }

            if (destroyOnePowerup != null)
            {
                destroyOnePowerup.Init(this);
                destroyOnePowerup.ActivatePowerup += EnableDestroyOneMode;
                destroyOnePowerup.DeactivatePowerup += DisableDestroyOneMode;
            }

            // The overlay starts fully transparent, and ShowSantaOverlay fades back to this
            // colour.
            santaOverlay.color = new Color(santaOverlay.color.r, santaOverlay.color.g, santaOverlay.color.b, 0);
            EventManager.instance.AddEventListener(SantaGamePiece.ON_SANTA_SHOWN_EVENT, ShowSantaOverlay);

            NewGame();
        }

        private void Update()
        {
            // desktop
            if (Input.GetKeyDown(KeyCode.Space) && canDrop)
            {
                DropPiece();
            }
            
            // Desktop clicks that land on UI are ignored, so pressing a button does not also drop
            // a piece.
            if(SystemInfo.deviceType == DeviceType.Desktop) {
                if(Input.GetMouseButtonDown(0) && !IsPointerOverUIObject()) {
                    if(canDrop)
                    {
                        DropPiece();
                    }
                }
            }
            // mobile
            else if (Input.touchCount > 0)
            {
                // On touch devices, touches over UI or while the dropper is disabled are ignored
                // entirely.
                if (IsPointerOverUIObject() || !Dropper.IsEnabled())
                {
                    return;
                }
                Touch touch = Input.GetTouch(0);
                switch (touch.phase) {
                    case TouchPhase.Began:
                        touchPositionStart = touch.position;
                        break;
                    case TouchPhase.Moved:
                        // Moves by the horizontal pixel change, then resets the start; a touch
                        // going from x 100 to x 130 moves the dropper by 30.
                        Dropper.UpdateDropperLocationMobile(touch.position.x - touchPositionStart.x);
                        touchPositionStart = touch.position;
                        break;
                    // Dropping on release lets a drag aim the piece first.
                    case TouchPhase.Ended:
                        if (canDrop)
                        {
                            DropPiece();
                        }
                        break;
                }
            }
        }

        public void NewGame()
        {
            ClearAllGamePieces();
            score = 0;
            santas = 0;

            canDrop = true;

            currentBiggestFruitSpawn = gameConfig.BiggestInitialPieceToSpawn;
            // The first type is drawn here so that SetupNextGamePiece can spawn it and then draw
            // another one for the icon.
            nextGamePieceType = GetNewPieceType();

            SetupNextGamePiece();
            Dropper.EnableDropperWithDelay();
            OnNewGame?.Invoke();
        }

        private void DropPiece()
        {
            // The dropper can be disabled while canDrop is still true, such as during its start
            // delay.
            if (!Dropper.IsEnabled()) 
            { 
                return; 
            }
            // Stays false until the dropped piece's first hit calls OnGamePieceCollision.
            canDrop = false;
            Dropper.Drop();
        }

        private void SetupNextGamePiece()
        {
            global::Advent.Games.SantaDrop.GamePiece gamePiece = SpawnNewGamePiece(nextGamePieceType, Dropper.transform.position);
            gamePiece.onGamePieceFirstHit = OnGamePieceCollision;
            // The held piece has no physics until the dropper releases it.
            gamePiece.DisablePhysics();
            Dropper.SetCurrentlyHeldPiece(gamePiece);

            nextGamePieceType = GetNewPieceType();
            UIManager.SetNextPieceIcon(gameConfig.GamePieceData[nextGamePieceType].GamePieceNextIcon);
        }

        private global::Advent.Games.SantaDrop.GamePiece SpawnNewGamePiece(int newFruitType, Vector3 location, bool wasCombined = false)
        {
            // Types past the array yield null, and -1 selects the free piece; CombinePieces clamps
            // its type so that it stays in range.
            if (newFruitType >= gameConfig.GamePieceData.Length) 
            { 
                return null; 
            }

            GameObject newPiece;
            if (newFruitType == -1)
            {
                newPiece = Instantiate(gameConfig.FreePieceData.GamePiecePrefab, location, Quaternion.identity);
                newPiece.name = "Star Piece";
            }
            else
            {
                newPiece = Instantiate(gameConfig.GamePieceData[newFruitType].GamePiecePrefab, location, Quaternion.identity);
                newPiece.name = "Piece " + (newFruitType).ToString();
                newPiece.transform.position = location;
            }

            global::Advent.Games.SantaDrop.GamePiece GamePieceScript = newPiece.GetComponent<global::Advent.Games.SantaDrop.GamePiece>();
            if (GamePieceScript == null)
            {
                GamePieceScript = newPiece.AddComponent<global::Advent.Games.SantaDrop.GamePiece>();
            }
            GamePieceScript.SetupGamePiece(newFruitType, wasCombined);
            GamePieceScript.combineFruit = CombinePieces;
            // Every spawned piece is tracked so that merges, tints and game-over loops reach it.
            gamePieces.Add(GamePieceScript);

            return GamePieceScript;
        }

        private void OnGamePieceCollision()
        {
            // Acts only after a drop, when canDrop is false; if a piece is in the lose area,
            // CheckForGameOver takes over and sets up the next piece itself.
            if (!canDrop && !CheckForGameOver())
            {
                SetupNextGamePiece();
                canDrop = true;
            }
        }

        private void CombinePieces(global::Advent.Games.SantaDrop.GamePiece one, global::Advent.Games.SantaDrop.GamePiece two)
        {

            // The merged piece appears at the midpoint of the pair.
            Vector3 CombinedPieceLocation = Vector3.Lerp(one.transform.position, two.transform.position, 0.5f);

            // Instantiate next combined piece
            int newPieceType = Mathf.Min(two.Type + 1, gameConfig.GamePieceData.Length - 1);
            // With the cap at 2 and BiggestPieceToSpawn at 5, creating type 3 raises the cap to 3,
            // so later drops can be types 0 to 2.
            if (newPieceType > currentBiggestFruitSpawn && currentBiggestFruitSpawn < gameConfig.BiggestPieceToSpawn)
            {
                currentBiggestFruitSpawn++;
            }
            global::Advent.Games.SantaDrop.GamePiece CombinedPiece = SpawnNewGamePiece(newPieceType, CombinedPieceLocation, true);
            CombinedPiece.name = "Combined Fruit " + newPieceType.ToString();

			GameObject sparkleFX = Instantiate(this.SparkleFX, CombinedPieceLocation, Quaternion.identity);
			sparkleFX.transform.Translate(0, SparkFXYOffset, 0);

            // The new piece is raised one sorting order and the old pair lowered one, so it draws
            // on top while the animations overlap.
            StartCoroutine(CreateMergedPiece(CombinedPiece));
            StartCoroutine(MergePiece(one));
            StartCoroutine(MergePiece(two));

            // The gain is the MergePoints of the created type, not of the pieces merged.
            int deltaScore = gameConfig.GamePieceData[newPieceType].MergePoints;
            UpdateScore(deltaScore);

            OnPieceCombination?.Invoke(one.Type, newPieceType);
        }

        /// <summary>
        /// Takes the old piece out of physics, plays its combine animation, then untracks and
        /// destroys it after 0.375 s.
        /// </summary>
        private IEnumerator MergePiece(GamePiece piece)
        {
                piece.DisablePhysics();

            SpriteRenderer pieceSPR = piece.GetComponent<SpriteRenderer>();
                pieceSPR.sortingOrder = pieceSPR.sortingOrder - 1;
                piece.StartCombineAnimation();

                yield return new WaitForSeconds(0.375f);

                gamePieces.Remove(piece);
                Destroy(piece.gameObject);
        }

        private IEnumerator CreateMergedPiece(global::Advent.Games.SantaDrop.GamePiece piece)
        {
            piece.DisablePhysics();

            SpriteRenderer CombinedPieceSPR = piece.GetComponent<SpriteRenderer>();
            CombinedPieceSPR.sortingOrder = CombinedPieceSPR.sortingOrder + 1;

            piece.StartCreatedAnimation();

            // Waits one frame before physics comes back.
            yield return new WaitForSeconds(0f);

            // A piece of the last type keeps physics off and leaves the tracked list.
            if (piece.Type != gameConfig.GamePieceData.Length - 1)
            {
                piece.EnablePhysics();

                float radius = piece.GetComponent<CircleCollider2D>().radius * MergeImpulseForceRadiusFactor;
                Collider2D[] hitColliders = Physics2D.OverlapCircleAll(piece.transform.position, radius);

                foreach (var hitCollider in hitColliders)
                {
                    global::Advent.Games.SantaDrop.GamePiece hitGamePiece = hitCollider.gameObject.GetComponent<global::Advent.Games.SantaDrop.GamePiece>();
                    // Skips the piece's own collider, objects without a GamePiece, and pieces
                    // already marked toDestroy.
                    if (hitCollider == piece.GetComponent<Collider2D>() || hitGamePiece == null || hitGamePiece.toDestroy)
                    {
                        // skip
                    }
                    else if (hitCollider is CircleCollider2D circleCollider)
                    {
                        // The impulse points away from the new piece and is applied at the near
                        // edge of the neighbour's circle, using its unscaled radius.
                        Vector3 direction = (circleCollider.transform.position - piece.transform.position).normalized;
                        Vector3 point = circleCollider.transform.position - direction * circleCollider.radius;
                        Vector3 force = direction * MergeImpulseForce;
                        hitCollider.attachedRigidbody.AddForceAtPosition(force, point, ForceMode2D.Impulse);
                    }
                }
            }
            else
            {
                gamePieces.Remove(piece);
            }
        }

        /// <summary>
        /// Returns true when any piece overlaps the lose area. It then blocks dropping, tints all
        /// pieces, raises the warning and starts GameOverCheck, which decides whether to resume.
        /// The caller must not set up a piece itself when this returns true.
        /// </summary>
        private bool CheckForGameOver()
        {
            if (isGamePieceInDangerZone())
            {
                canDrop = false;

                foreach (global::Advent.Games.SantaDrop.GamePiece g in gamePieces)
                {
                    g.ApplyWarningTint();
                }

                OnGameWarning?.Invoke();

                StartCoroutine(GameOverCheck());

                return true;
            }
            return false;
        }

        /// <summary>
        /// Polls every 0.1 s until every piece sleeps or the lose area is empty, then checks once
        /// more to decide between game over and the next piece.
        /// </summary>
        private IEnumerator GameOverCheck()
        {
            bool allRest = false;
            while (!allRest)
            {
                allRest = true;
                foreach (global::Advent.Games.SantaDrop.GamePiece g in gamePieces)
                {
                    // One awake piece is enough to keep waiting.
                    if (!g.MyRigidbody.IsSleeping())
                    {
                        allRest = false;
                        break;
                    }
                }
                yield return new WaitForSeconds(0.1f);

                if (!isGamePieceInDangerZone()) 
                {
                    allRest = true;
                }

            }

            if (isGamePieceInDangerZone())
            {
                GameOver();
            }
            else
            {
                SetupNextGamePiece();
                canDrop = true;
            }
        }

        private void GameOver()
        {
            canDrop = false;
            Dropper.SetEnabled(false);

            foreach (global::Advent.Games.SantaDrop.GamePiece GP in gamePieces)
            {
                if (GP.MyRigidbody != null)
                {
                    GP.MyRigidbody.simulated = false;
                }
            }

            // Each stored high score keeps the larger of its saved value and this game's value,
            // defaulting to 0.
            PlayerPrefs.SetInt(HighScoreKey, Mathf.Max(PlayerPrefs.GetInt(HighScoreKey, 0), score));
            PlayerPrefs.SetInt(HighScoreSantasKey, Mathf.Max(PlayerPrefs.GetInt(HighScoreSantasKey, 0), santas));

            LogWinAnalytics();

            OnGameOver?.Invoke();
            UIManager.ShowGameOverModal(score, santas);
        }
        
        private void LogWinAnalytics()
        {
        }

        /// <summary>
        /// Gathers every collider overlapping the lose area and returns true at the first one that
        /// has a GamePiece component.
        /// </summary>
        private bool isGamePieceInDangerZone() 
        {
            // Overlap LoseArea Trigger to find a GamePiece
            List<Collider2D> objectsInsideLoseArea = new List<Collider2D>();
            ContactFilter2D noFilter = new ContactFilter2D().NoFilter();
            loseAreaCollider.Overlap(noFilter, objectsInsideLoseArea);

            foreach (Collider2D overlappedCollider in objectsInsideLoseArea) {
                GamePiece script = overlappedCollider.gameObject.GetComponent<global::Advent.Games.SantaDrop.GamePiece>();
                if (script != null) {
                    return true;
                }
            }  
            return false;
        }

        /// <summary>
        /// Used by the destroy-one powerup; a null piece is ignored.
        /// </summary>
        public void RemoveGamePiece(global::Advent.Games.SantaDrop.GamePiece piece)
        {
            if (piece == null) { return; }
            gamePieces.Remove(piece);
            Destroy(piece.gameObject);
        }

        /// <summary>
        /// Destroys every tracked piece before emptying the list.
        /// </summary>
        private void ClearAllGamePieces()
        {
            foreach (global::Advent.Games.SantaDrop.GamePiece GP in gamePieces)
            {
                Destroy(GP.gameObject);
            }
            gamePieces.Clear();
        }

        private void UpdateScore(int Delta)
        {
            score += Delta;

            // A santa is counted whenever the gain equals the last entry's MergePoints.
            if (Delta == gameConfig.GamePieceData[gameConfig.GamePieceData.Length - 1].MergePoints) 
            {
                santas++;
            }

            OnScoreUpdated.Invoke(score, santas);
        }

        /// <summary>
        /// Works only while a drop is allowed. It replaces the held piece with a type -1 piece and
        /// leaves nextGamePieceType untouched, so the queued piece still comes next.
        /// </summary>
        public void SetupFreePiece() {
            if (!canDrop) { return; }

            global::Advent.Games.SantaDrop.GamePiece OldgamePiece = Dropper.ClearCurrentlyHeldPiece();
            gamePieces.Remove(OldgamePiece);
            Destroy(OldgamePiece.gameObject);

            global::Advent.Games.SantaDrop.GamePiece gamePiece = SpawnNewGamePiece(-1, Dropper.transform.position);
            gamePiece.DisablePhysics();
            gamePiece.onGamePieceFirstHit = OnGamePieceCollision;
            Dropper.SetCurrentlyHeldPiece(gamePiece);
        }

        /// <summary>
        /// Blocks dropping and tints the pieces above maxSelectablePiece, except the one being
        /// held.
        /// </summary>
        public void EnableDestroyOneMode() {
            canDrop = false;
            Dropper.SetEnabled(false);
            foreach (global::Advent.Games.SantaDrop.GamePiece gamePiece in gamePieces) {
                if (gamePiece.Type > maxSelectablePiece && !Dropper.isHoldingGamePiece(gamePiece)) {
                    gamePiece.ApplyDisabledTint();
                }
            }
        }

        /// <summary>
        /// Clears the tint on the same set of pieces that EnableDestroyOneMode tinted, then allows
        /// dropping again.
        /// </summary>
        public void DisableDestroyOneMode() 
        {
            foreach (global::Advent.Games.SantaDrop.GamePiece gamePiece in gamePieces) 
            {
                if (gamePiece.Type > maxSelectablePiece && !Dropper.isHoldingGamePiece(gamePiece)) 
                {
                    gamePiece.AnimateRemoveTint();
                }
            }

            canDrop = true;
            Dropper.SetEnabled(true);
        }

        private void ShowSantaOverlay(object e)
        {
            Color fadeColor = santaOverlay.color;
            fadeColor.a = 0.75f;
            Color originalColor = santaOverlay.color;
            // The event payload is the total display time in seconds.
            float showTime = (float)e;

            Sequence sequence = DOTween.Sequence();
            sequence.Append(santaOverlay.DOColor(fadeColor, santaOverlayFadeTime));
            // With 3 s and a 0.5 s fade, the overlay fades in over 0.5 s, holds for 2 s and fades
            // out over 0.5 s.
            sequence.AppendInterval(showTime - santaOverlayFadeTime * 2);
            sequence.Append(santaOverlay.DOColor(originalColor, santaOverlayFadeTime));
        }

        private void OnDestroy()
        {
            EventManager.instance.RemoveEventListener(SantaGamePiece.ON_SANTA_SHOWN_EVENT, ShowSantaOverlay);
        }

        private int GetNewPieceType()
        {
            // The upper bound is exclusive: a cap of 3 gives types 0, 1 or 2.
            return UnityEngine.Random.Range(0, currentBiggestFruitSpawn);
        }

        /// <summary>
        /// Returns true when any UI element lies under the current pointer position.
        /// </summary>
        private bool IsPointerOverUIObject() {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }
    }
}

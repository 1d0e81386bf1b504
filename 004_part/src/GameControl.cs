using Advent.Core;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


/// <summary>
/// Runs one round: pair selection, match checking, the timer, best-time saving and the modals.
/// </summary>
public class GameControl : MonoBehaviour
{
    List<MemoryPiece> memoryPieces = new List<MemoryPiece>();

    public TextMeshProUGUI gameTimerText;
    public TextMeshProUGUI winModalTimeText;
    public MemoryPieceCreator memoryPieceCreator;
    public float nonmatchCardFlipTimerAmount;
    public float endGameLoadTime;
    public GameObject gameOverCanvas;

    public ConfirmModal restartModal;
    public ConfirmModal skipGameModal;
    public ConfirmModal exitModal;

    private MemoryPiece faceUp1;
    private MemoryPiece faceUp2;
    public int AmountSelected { get; private set; }

    private int matchedNum;
    private int amountToMatch;
    private float gameTimer;

    public BoxTopAnimation optionalBoxTopAnimation;

    private enum GameState
    {
        NOTPLAYING,
        PLAYING
    }

    private static GameControl gameControl;
    /// <summary>
    /// Lazily found when accessed before Awake; cleared in OnDestroy so a reloaded scene does not
    /// keep the old instance.
    /// </summary>
    public static GameControl instance {
        get {
            if (gameControl == null) {
                gameControl = FindObjectOfType<GameControl>();
            }
            return gameControl;
        }
    }

    GameControl.GameState state;
    [SerializeField]
    AudioClip newGameSound;
    [SerializeField]
    AudioClip winSound;
    [SerializeField]
    AudioClip[] flipSounds;
    int flipSoundIndex = 0;
    [SerializeField]
    AudioClip matchFailedSound;

    int FlipSoundSequenceIndex {
        get {
            //cyclicly advance the index of the next sound that would be played. We could also have alternatively randomized
            // but this method ensures that all sounds are played before we may see the first one again.
            if (flipSounds == null || flipSounds.Length == 0) {
                return 0;
            }
            // Pre-increments, so the first sound played is index 1, not 0, and index 0 comes last
            // in each cycle.
            return flipSoundIndex = (flipSoundIndex + 1) % flipSounds.Length;
        }
    }
    private void Awake()
    {
        gameControl = this;
    }
    private void OnDestroy() {
        gameControl = null;
    }

    // Start is called before the first frame update
    void Start()
    {
        SetupModals();
        RestartGame();
    }


    public void PlaySound(AudioClip clip) {
        SFXPlayer.instance.PlayOneShot(clip);
    }

    public void setMemoryPieces(MemoryPiece clickedMemoryPiece) {
        if (faceUp1 == null)
        {
            faceUp1 = clickedMemoryPiece;  // faceUp1 is the object that was clicked on
            AmountSelected++;
            state = GameState.PLAYING;
            // Throws when flipSounds is empty, because the index then returns 0 for an empty
            // array.
            PlaySound(flipSounds[FlipSoundSequenceIndex]);
        }
        else if (faceUp2 == null)
        {
            faceUp2 = clickedMemoryPiece;  // faceUp2 is the object that was clicked on
            AmountSelected++;
            state = GameState.PLAYING;
            PlaySound(flipSounds[FlipSoundSequenceIndex]);
        }


        // faceUp1 != faceUp2 stops a single card clicked twice from counting as a match.
        if (AmountSelected >= 2 && faceUp1.MemoryPieceIndex == faceUp2.MemoryPieceIndex && faceUp1 != faceUp2)  // if there are 2 objects selected and they have the same SendMessage
			                                                     
        {
            faceUp1.PlayMatchedAnimation(faceUp1, faceUp2);
            faceUp2.PlayMatchedAnimation(faceUp1, faceUp2);
            // Selection is cleared right away, so a new pair can be picked while the match
            // animation plays.
            faceUp1.Matched = faceUp2.Matched = true;
            matchedNum++;

            // Reseting all the variables to reset for another pair of cards to be looked at
            AmountSelected = 0;
            faceUp1 = faceUp2 = null;
            CheckIfAllMemoryPiecesMatched();
        }
        else if (AmountSelected >= 2 && faceUp1.MemoryPieceIndex != faceUp2.MemoryPieceIndex) // if there are 2 objects selected and they do NOT have the same sendMessage
        {
            // Selection stays full until the coroutine ends, and MemoryPiece.OnClicked blocks
            // further clicks while AmountSelected is 2.
            StartCoroutine(WaitBeforeResettingNonMatchingSelection());
        }
        else if (faceUp1 == faceUp2)
        {
            // reselected the second time time the card
            faceUp2 = null;
            AmountSelected = 1;
        }
	}

    private void ResetPickedMemoryPieces()
    {
        faceUp1.HidePiece();
        faceUp2.HidePiece();
        faceUp1 = faceUp2 = null;
        AmountSelected = 0;  // reseting the amount of object the player is looking at
        PlaySound(matchFailedSound);
    }

	private void CheckIfAllMemoryPiecesMatched ()
    {
        if (matchedNum == amountToMatch) // if the amount matched = the amount it takes to match
        {
            // Set high score if new is better than existing
            if (PlayerPrefs.GetFloat("memory_high_score") > gameTimer || !PlayerPrefs.HasKey("memory_high_score"))
            {
                PlayerPrefs.SetFloat("memory_high_score", gameTimer);
            }

            float highScoreTime = PlayerPrefs.GetFloat("memory_high_score");
            // Despite their names, highScoreSeconds holds minutes and highScoreMinutes holds
            // seconds; 125 s gives 02:05.
            int highScoreSeconds = Mathf.FloorToInt(highScoreTime / 60);
            int highScoreMinutes = Mathf.FloorToInt(highScoreTime % 60);

            winModalTimeText.text = string.Format("Best Time: {0:00}:{1:00}  |  Time: {2}", highScoreSeconds, highScoreMinutes, gameTimerText.text);

            LogWinAnalytics();
            StartCoroutine(WaitBeforeDisplayingGameOver());
            state = GameState.NOTPLAYING;
        } 
    }

    private void LogWinAnalytics() {
    }

    void Update()
    {
        IncrementGameTimerWhilePlaying();
    }

    private void IncrementGameTimerWhilePlaying()
    {
        if (state == GameState.PLAYING)
        {
            // Capped at 3600 s, one hour, so the display never needs more than two digits of
            // minutes.
            gameTimer = Mathf.Min(gameTimer + Time.deltaTime, 3600.0f);

            // If the gameTimer is within bounds, update beginning of function. 
            // If the gameTimer is out of bounds, set the text as out of bounds (e.g. 59:59 since all 60 minutes passed)
            if (gameTimer < 3600.0f)
            {
                // Variable names are swapped here as well: the first value is minutes and the
                // second is seconds.
                int gameTimerSeconds = Mathf.FloorToInt(gameTimer / 60);
                int gameTimerMinutes = Mathf.FloorToInt(gameTimer % 60);
                gameTimerText.text = gameTimerSeconds.ToString("00") + ":" + gameTimerMinutes.ToString("00");
            }
            else
            {
                gameTimer = 3600.0f;
                // Once the hour is used up the display stays at 59:59.
                gameTimerText.text = "59:59";
            }
        }
    }

    IEnumerator WaitBeforeResettingNonMatchingSelection()
    {
        yield return new WaitForSeconds(nonmatchCardFlipTimerAmount);
        ResetPickedMemoryPieces();
    }

	IEnumerator WaitBeforeDisplayingGameOver()
	{
        yield return new WaitForSeconds(endGameLoadTime);
        gameOverCanvas.SetActive(true);
        // The win canvas opens after endGameLoadTime so the last match animation can finish first.
        EventManager.instance.DispatchEvent("VictoryAnimationTriggered");
        PlaySound(winSound);
    }





    public void RestartGame()
	{
        RestartGameState();
        CloseAllModals();
    }

    private void RestartGameState() {
        StopAllCoroutines();
        faceUp1 = faceUp2 = null;
        // Chained assignment; 0 is stored in AmountSelected, then matchedNum, then gameTimer.
        gameTimer = matchedNum = AmountSelected = 0;
        gameTimerText.text = "00:00";
        ResetMemoryBoard();
        gameOverCanvas.SetActive(false);
        state = GameState.NOTPLAYING;
        // Win condition: matchedNum must reach the number of pairs the creator reports.
        amountToMatch = memoryPieceCreator.MemoryPiecePairAmount;
    }

    public void EndGameEarly() {
        StopAllCoroutines();
        faceUp1 = faceUp2 = null;
        AmountSelected = 0;  // reseting the amount of object the player is looking at;
        state = GameState.NOTPLAYING;
        foreach (var memoryPiece in memoryPieces)
        {
            memoryPiece.RevealPieceEarly();
            // Every piece is marked Matched, so no further clicks count; pieces already matched
            // are skipped inside RevealPieceEarly.
            memoryPiece.Matched = true;
        }
        CloseAllModals();
    }

    private void ExitScene()
    {
        // Navigates to the hub; the modals are closed after the navigation has been requested.
        SceneNavigator.GoToLastHub();
        CloseAllModals();
    }

    void ResetMemoryBoard()
    {
        // Replaces the list; the pieces on the previous board are handled by the creator.
        memoryPieces = memoryPieceCreator.PopulateMemoryPiecesOnScreen();
    }

    void SetupModals() {
        restartModal.SetupModal(PlayerRestartGame, CloseAllModals);
        skipGameModal.SetupModal(PlayerEndGameEarly, CloseAllModals);
        exitModal.SetupModal(ExitScene, CloseAllModals);
    }

    public void PlayerRestartGame() {
        RestartGame();
        optionalBoxTopAnimation?.AnimateBoxTopIfNotAnimatedYet();
        PlaySound(newGameSound);
    }

    public void PlayerEndGameEarly() {
        EndGameEarly();
        optionalBoxTopAnimation?.AnimateBoxTopIfNotAnimatedYet();
    }

    public void ClickedOpenRestart() {
        restartModal.showModal();
    }

    public void ClickOpenExit() {
        exitModal.showModal();
    }

    public void ClickOpenSkipGame() {
        skipGameModal.showModal();
    }

    public void CloseAllModals() {
        skipGameModal.hideModal();
        restartModal.hideModal();
        exitModal.hideModal();
        // Also hides the game-over canvas, so restart and skip remove the win screen as well.
        gameOverCanvas.SetActive(false);
    }
}

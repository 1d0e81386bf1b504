/*
 * Sets up Klondike for the shared solitaire component. The stored draw-mode preference picks the
 * one-card or three-card game file, a KlondikeSolGame is created for it, and handlers are attached
 * once the base component raises its start event. Those handlers reset hint cycling after moves,
 * count undo and redo as moves, run auto-complete after each card animation, pause or resume the
 * timer around forfeits and new games, and on a win keep the best move count and time in
 * PlayerPrefs.
 */
using UnityEngine;
using SolitaireEngine;
using TMPro;

public class KlondikeSolitaireComponent : SolitaireComponent
{
    public static int SelectedKlondikeCardIndex = 0; //Default 1 card draw
    public const string PREFERRED_KLONDIKE_CARD_KEY = "PreferredKlondikeCard";

    // Klondike Game File Options
    public string Klondike1CardGameFile;
    public string Klondike3CardGameFile;

    // Victory message parameters
    public TMP_Text gameWinTimeText;
    public TMP_Text gameWinScoreText;

    /// <summary>
    /// A stored 1 selects the three-card file; any other value, including the default 0 when the
    /// key is missing, selects the one-card file. The game events are wired later, inside
    /// InitializeComponent, when the start event fires.
    /// </summary>
    public void Awake() {
        SelectedKlondikeCardIndex = PlayerPrefs.GetInt(PREFERRED_KLONDIKE_CARD_KEY, 0);
        if (SelectedKlondikeCardIndex == 1) {
            gameFile = Klondike3CardGameFile;
        } else {
            gameFile = Klondike1CardGameFile;
        }
        OnSolitaireComponentStart += InitializeComponent;
    }

    /// <summary>
    /// Both arguments are ignored; each call returns a new KlondikeSolGame.
    /// </summary>
    protected override SolGame InstantiateGameClass(string file, GameInfo gameInfo) {
        return new KlondikeSolGame();
    }

    /// <summary>
    /// Initializes the game action events for klondike solitaire component.
    /// </summary>
    public void InitializeComponent() {
        game.OnMoveAndBuild += ResetHintIndex;
        game.OnTalonDeal += ResetHintIndex;
        OnNewGame += () => { forfeitDetectedThisGame = false; UnpauseTimer(); };
        OnGameForfeit += () => { PauseTimer(); NewGame();  };
        OnUpdateGameStats += DisplayMoveCount;
        OnCardSpriteAnimationCompleted += AutoCompleteMove;
        OnUndo += onUndo;
        OnRedo += onRedo;

        OnGameWin += HighScoreManagement;
        OnGameWin += LogWinAnalytics;
    }

    private void LogWinAnalytics() {
    }

    private string GetCurrentSuitModeString() {
        SelectedKlondikeCardIndex = PlayerPrefs.GetInt(PREFERRED_KLONDIKE_CARD_KEY, 0);
        return SelectedKlondikeCardIndex == 1 ? "Three Deal" : "Single Deal";
    }

    /// <summary>
    /// Lower is better for both records, and the missing-key defaults are int.MaxValue and
    /// float.MaxValue, so the first win is always stored. A time of 125.7 seconds gives minutes 2
    /// and seconds 5, shown as "02:05".
    /// </summary>
    private void HighScoreManagement() {
        int highScore = PlayerPrefs.GetInt("Klondike_BestMoveCount", int.MaxValue);
        if (game.Moves < highScore) {
            PlayerPrefs.SetInt("Klondike_BestMoveCount", game.Moves);
            highScore = game.Moves;
        }
        gameWinScoreText.text = string.Format("Score: {0}\nHigh Score: {1}", game.Moves, highScore);

        float bestTime = PlayerPrefs.GetFloat("Klondike_BestTime", float.MaxValue);
        if (game.Time < bestTime)
        {
            PlayerPrefs.SetFloat("Klondike_BestTime", game.Time);
            bestTime = game.Time;
        }

        int minutes = Mathf.FloorToInt(game.Time / 60);
        int seconds = Mathf.FloorToInt(game.Time % 60);
        int bestMinutes = Mathf.FloorToInt(bestTime / 60);
        int bestSeconds = Mathf.FloorToInt(bestTime % 60);
        gameWinTimeText.text = string.Format("Time: {0:00}:{1:00}\nBest Time: {2:00}:{3:00}", minutes, seconds, bestMinutes, bestSeconds);
    }

    /// <summary>
    /// After any build or talon deal, hints cycle again from the first one.
    /// </summary>
    void ResetHintIndex() {
        hintIndex = 0;
        setHintIndexAtZero = true;
    }

    /// <summary>
    /// This overload matches the move-and-build event signature and ignores its arguments.
    /// </summary>
    void ResetHintIndex(SolStack from, int cardIndex, SolStack to) {
        ResetHintIndex();
    }

    void CheckIfNoMovesAvailable() {
        if (!game.IsWon() && !game.IsLoss() && game.solver.FindMoves().Count == 0) {
            if (!forfeitDetectedThisGame) {
                gameResultPopup.SetActive(false);
                loseGamePopup.SetActive(true);
                StartCoroutine(showEndGameCanvasGroup(loseGamePopup.GetComponent<CanvasGroup>(),-1, -1));
                SoundEffectsComponent.PlayEffect(SoundEffect.Loss);
                forfeitDetectedThisGame = true;
                PauseTimer();
            }
            forfeitButton.SetActive(true);
        } else {
            forfeitButton.SetActive(false);
        }
    }

    private void DisplayMoveCount() {
        if (scoreText != null) {
            scoreText.text = game.Moves + "";
        }
    }

    private void AutoCompleteMove() {
        game.KlondikeAutoCompleteMove();
    }

    /// <summary>
    /// An undo adds to undosUsed and also counts as a move, so it makes the score worse.
    /// </summary>
    private void onUndo() {
        undosUsed++;
        game.IncrementMoveCount();
    }

    private void onRedo() {
        game.IncrementMoveCount();
    }
}

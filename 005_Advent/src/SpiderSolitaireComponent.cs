/*
 * Sets up Spider for the shared solitaire component. The stored suit preference picks the game
 * file (0 one suit, 1 two suits, 2 four suits, anything else one suit), and a SpiderSolGame is
 * created. On the start event it wires the tap-to-move list refresh to undo, redo and new games,
 * and counts undo and redo as moves. It pauses the timer on forfeit and resumes it on a new game,
 * and keeps best time and move count under keys for each suit mode. It also picks a restart or a
 * forfeit prompt based on how many foundations are full.
 */
using UnityEngine;
using SolitaireEngine;
using TMPro;

public class SpiderSolitaireComponent : SolitaireComponent {
    public static int SelectedSpiderSuitIndex = 0; //Default 1 suit
    public const string PREFERRED_SPIDER_SUIT_KEY = "PreferredSpiderSuit";

    // Spider Game File Options
    public string Spider1SuitGameFile;
    public string Spider2SuitGameFile;
    public string Spider4SuitGameFile;

    // Victory message parameters
    public TMP_Text gameWinTimeText;
    public TMP_Text gameWinScoreText;

    private void Awake() {
        SelectedSpiderSuitIndex = PlayerPrefs.GetInt(PREFERRED_SPIDER_SUIT_KEY, 0);
        switch (SelectedSpiderSuitIndex) {
            case 1: // two suits
                gameFile = Spider2SuitGameFile;
                break;
            case 2: // four suits
                gameFile = Spider4SuitGameFile;
                break;
            default: // one suit
                gameFile = Spider1SuitGameFile;
                break;
        }
        OnSolitaireComponentStart += InitializeComponent;
    }

    protected override SolGame InstantiateGameClass(string file, GameInfo gameInfo) {
        return new SpiderSolGame();
    }

    /// <summary>
    /// The casts hold because InstantiateGameClass always creates a SpiderSolGame. Two handlers go
    /// on OnNewGame: one refreshes the tap-to-move list, the other resets the forfeit flag and
    /// resumes the timer.
    /// </summary>
    private void InitializeComponent() {
        OnUndo += onUndo;
        OnRedo += onRedo;
        OnNewGame += ((SpiderSolGame)game).RefreshSpiderTapToMoveList;
        OnGameForfeit += () => { PauseTimer(); };
        OnNewGame += () => { forfeitDetectedThisGame = false; UnpauseTimer(); };
        OnGameWin += HighScoreManagement;
        OnGameWin += LogWinAnalytics;

        OnUpdateGameStats += DisplayMoveCount;
    }

    private void LogWinAnalytics() {
    }

    private string GetCurrentSuitModeString() {
        SelectedSpiderSuitIndex = PlayerPrefs.GetInt(PREFERRED_SPIDER_SUIT_KEY, 0);
        switch (SelectedSpiderSuitIndex) {
            case 0: return "One Suit";
            case 1: return "Two Suit";
            case 2: return "Four Suit";
        }
        return "One Suit";
    }

    private void DisplayMoveCount() {
        if (scoreText != null) {
            scoreText.text = game.Moves + "";
        }
    }

    /// <summary>
    /// The tap-to-move list is rebuilt for the restored layout before the undo is counted as a
    /// move.
    /// </summary>
    private void onUndo() {
        ((SpiderSolGame)game).RefreshSpiderTapToMoveList();
        game.IncrementMoveCount();
    }

    private void onRedo() {
        ((SpiderSolGame)game).RefreshSpiderTapToMoveList();
        game.IncrementMoveCount();
    }

    private void HighScoreManagement() {
        // Keys are built from the suit index, so each mode keeps its own records. Index 2, for
        // example, gives "Spider2_BestTime" and "Spider2_BestMoveCount".
        string suitPrefix = $"Spider{SelectedSpiderSuitIndex}";
        string bestTimeKey = $"{suitPrefix}_BestTime";
        string bestMoveCountKey = $"{suitPrefix}_BestMoveCount";

        float bestTime = PlayerPrefs.GetFloat(bestTimeKey, float.MaxValue);
        if (game.Time < bestTime) {
            PlayerPrefs.SetFloat(bestTimeKey, game.Time);
            bestTime = game.Time;
        }

        int minutes = Mathf.FloorToInt(game.Time / 60);
        int seconds = Mathf.FloorToInt(game.Time % 60);
        int bestMinutes = Mathf.FloorToInt(bestTime / 60);
        int bestSeconds = Mathf.FloorToInt(bestTime % 60);
        gameWinTimeText.text = string.Format("Time: {0:00}:{1:00}\nBest Time: {2:00}:{3:00}", minutes, seconds, bestMinutes, bestSeconds);

        // The move record is kept as a float and defaults to float.MaxValue, so the first win in
        // each mode is always stored.
        float highScore = PlayerPrefs.GetFloat(bestMoveCountKey, float.MaxValue);
        if (game.Moves < highScore) {
            PlayerPrefs.SetFloat(bestMoveCountKey, game.Moves);
            highScore = game.Moves;
        }
        gameWinScoreText.text = string.Format("Score: {0}\nHigh Score: {1}", game.Moves, highScore);

    }

    /// <summary>
    /// Both game-over popups and both modals are hidden first, then one prompt is shown. With no
    /// full foundation, the player gets a plain restart; otherwise the prompt is a forfeit. The
    /// cancel actions do nothing.
    /// </summary>
    public void SpiderOpenNewGameOrForfeitModal() {
        // don't let the game over modals break this input
        if (loseGamePopup || gameResultPopup) {
            gameResultPopup.SetActive(false);
            loseGamePopup.SetActive(false);
        }
        restartModal.hideModal();
        forfeitModal.hideModal();
        int foundationsCompleted = FoundationsCompleted();
        if (foundationsCompleted == 0) {
            restartModal.SetupModal(() => { NewGame(); }, () => { });
            restartModal.showModal();
        } else { // show forfeit modal since the player is 'risking' something real by continuing
            forfeitModal.SetupModal(() => { ForfeitGame(); }, () => { });
            forfeitModal.showModal();
        }
    }

    /// <summary>
    /// Counts foundations holding 13 open cards, meaning a complete run.
    /// </summary>
    public int FoundationsCompleted() {
        System.Collections.Generic.List<Foundation> foundations = game.FindStacks<Foundation>();
        int num = 0;
        foreach (Foundation f in foundations) {
            if (f.CountOpenCards == 13) {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Turns the suit index into a suit count: 0 gives 1, 1 gives 2, 2 gives 4, and any other value
    /// gives 1.
    /// </summary>
    public int SelectedSuitIndexToSuitCount() {
        switch (SelectedSpiderSuitIndex) {
            case 0: return 1;
            case 1: return 2;
            case 2: return 4;
        }
        return 1;
    }
}

/*
 * Runs the two game modes: arcade, which ends after arcadeMaxShots shots, and time trial, which
 * ends when a countdown reaches zero. Start hides the game UI, subscribes to GoalScored and the
 * puck's onTurnEnd, and shows the mode menu. Each start method resets everything, shows its UI and
 * unlocks play after one second. Every shot runs EndTurn, which counts the shot, speeds up the
 * goalie, returns the puck and may start the opponent schedule or end the game. OnGameFinished
 * saves a time-trial best to PlayerPrefs and shows the end panel.
 */
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using TMPro;
using UnityEngine;
using static Advent.Core.EventManager;

public class HockeyShootoutGameController : MonoBehaviour
{
    public const string HockeyTimeTrialHighscoreKey = "HockeyTimeTrialHighscore";

    public int arcadeMaxShots = 12;
    public float timeTrialDuration = 30f;
    public HockeyDragAndShoot puck;
    public GameObject modeSelectMenu;
    public HockeyGameEndModal gameEndModal;
    public HockeyGoalie goalie;
    /// <summary>
    /// Both flags stay set after a game finishes and are cleared only by ResetGame, so this stays
    /// true while the end panel is open.
    /// </summary>
    public bool GameStarted => arcadeGameStarted || timeTrialGameStarted;

    [Header("UI")]
    public GameObject timeDisplay;
    public GameObject goalsDisplay;
    public GameObject shotsDisplay;
    public TMP_Text timeRemainingText;
    public TMP_Text goalsMadeText;
    public TMP_Text shotsTakenText;
    [SerializeField] private SceneNavigationComponent sceneNav;
    
    public int goalsMade;

    public OnboardingManager onboarding;

    [Header("Arcade Settings")]
    public bool arcadeGameStarted;
    private int shotsTaken;

    [Header("Time Trial Settings")]
    private bool canTime;
    public float time;
    public bool timeTrialGameStarted;
    public bool timerStarted;
    private bool timerPaused;

    [Header("Opponents")]
    public HockeyOpponent Linus;
    public HockeyOpponent Lucy;
    public GameObject topRightUI;

    /// <summary>
    /// The arcade shot count at which opponents start moving. It is matched with ==, so it fires
    /// once per game.
    /// </summary>
    public int shotsTakenOpponentThreshold;
    public int timerOpponenetThreshold;
    private Coroutine opponentActivateLoop;

    public void Start()
    {
        HideAllGameUI();
        EventManager.instance.AddEventListener(HockeyShootoutEvents.GoalScored, OnGoalScored);
        puck.onTurnEnd.AddListener(OnPuckShotMade);

        StartCoroutine(DelayedShowGameModeSelect());
    }

    /// <summary>
    /// After half a second, shows the menu only if onboarding is not running. Otherwise
    /// OnOnboardingClosed shows it, unless a game has started.
    /// </summary>
    IEnumerator DelayedShowGameModeSelect()
    {
        yield return new WaitForSeconds(0.5f);

        if (!onboarding.InProgress)
        {
            ShowGameModeSelectMenu();
        }
    }



    public void ShowGameModeSelectMenu()
    {
        PauseGame();
        HideAllGameUI();

        modeSelectMenu.SetActive(true);
        gameEndModal.CloseModal();
        topRightUI.SetActive(false);
    }

    public void OnOnboardingClosed()
    {
        if (GameStarted) return;
        ShowGameModeSelectMenu();
    }

    /// <summary>
    /// Freezes the goalie, blocks drag input and stops the countdown. The opponent schedule and any
    /// pending EndTurn are not paused here.
    /// </summary>
    public void PauseGame()
    {
        goalie.pauseMovement = true;
        puck.ignoreDragInput = true;
        timerPaused = true;
    }

    public void UnpauseGame()
    {
        goalie.pauseMovement = false;
        puck.ignoreDragInput = false;
        timerPaused = false;
    }

    #region Arcade Game

    /// <summary>
    /// ResetGame clears both mode flags before this sets its own, and StartGameAfterDelay unlocks
    /// input one second later.
    /// </summary>
    public void StartArcadeGame()
    {
        ResetGame();

        ShowArcadeUI();
        UpdateStats();

        arcadeGameStarted = true;

        gameEndModal.CloseModal();
        modeSelectMenu.SetActive(false);

        StartCoroutine(StartGameAfterDelay());

        topRightUI.SetActive(true);
    }

    /// <summary>
    /// Each start method clears both flags and sets only its own, so at most one branch runs.
    /// </summary>
    public void RestartCurrentGame()
    {
        if (arcadeGameStarted)
        {
            StartArcadeGame();
        }
        if (timeTrialGameStarted)
        {
            StartTimeTrialGame();
        }
    }

    public void ResetGame()
    {
        HideAllGameUI();

        arcadeGameStarted = false;
        timeTrialGameStarted = false;
        timerPaused = false;

        puck.Reset();
        // puck.Reset re-enables input, so it is locked again until StartGameAfterDelay opens it.
        puck.ignoreDragInput = true;

        goalie.Reset();

        shotsTaken = 0;
        goalsMade = 0;

        shotsTakenText.SetText(shotsTaken.ToString() + " of " + arcadeMaxShots.ToString());
        time = timeTrialDuration;
        UpdateTimer();

        EndOpponentActivateLoop();
    }

    private void OnPuckShotMade()
    {
        StartCoroutine(EndTurn());
    }

    /// <summary>
    /// The two-second wait lets the shot play out before stats refresh and the puck returns. With
    /// arcadeMaxShots at 12, the twelfth shot ends the game after this wait.
    /// </summary>
    private IEnumerator EndTurn()
    {
        shotsTaken++;
        goalie.IncreaseSpeed();

        EventManager.instance.DispatchEvent(HockeyShootoutEvents.PuckShoot);

        yield return new WaitForSeconds(2f);

        UpdateStats();
        puck.Reset();

        if(arcadeGameStarted && shotsTaken == shotsTakenOpponentThreshold)
        {
            EnableOpponentActivateLoop();
        }

        if (arcadeGameStarted && shotsTaken >= arcadeMaxShots)
        {
            OnGameFinished();
        }
    }

    /// <summary>
    /// Counts GoalScored events in either mode. In arcade, UpdateStats caps the total at
    /// arcadeMaxShots.
    /// </summary>
    private void OnGoalScored(object e)
    {
        goalsMade++;
        UpdateStats();
    }

    #endregion

    #region Game End
    /// <summary>
    /// Locks input, parks the goalie and redraws the timer at full duration. It stores a new best
    /// only in time trial and only when it beats the saved value. The mode flags stay set so
    /// ShowGameEndMenu picks the matching panel.
    /// </summary>
    [ContextMenu("OnGameFinished")]
    public void OnGameFinished()
    {
        puck.ignoreDragInput = true;
        goalie.Reset();
        time = timeTrialDuration;
        UpdateTimer();
        UpdateStats();

        // Get high score
        int highscore = PlayerPrefs.GetInt(HockeyTimeTrialHighscoreKey, 0);
        if (goalsMade > highscore && timeTrialGameStarted)
        {
            highscore = goalsMade;
            PlayerPrefs.SetInt(HockeyTimeTrialHighscoreKey, highscore);
        }

        EndOpponentActivateLoop();

        ShowGameEndMenu();
    }

    private void EndOpponentActivateLoop()
    {
        if (opponentActivateLoop == null)
        {
            return;
        }
        StopCoroutine(opponentActivateLoop);
        opponentActivateLoop = null;
    }

    private void EnableOpponentActivateLoop()
    {
        if (opponentActivateLoop != null)
        {
            return;
        }

        opponentActivateLoop = StartCoroutine(OpponentSchedule());
    }

    /// <summary>
    /// A five-second cycle: Linus starts, Lucy one second later, then a four-second pause. Activate
    /// ignores an opponent that is still moving.
    /// </summary>
    private IEnumerator OpponentSchedule()
    {
        float delay = 4f;
        while (true)
        {
            Linus.Activate();
            yield return new WaitForSeconds(1f);
            Lucy.Activate();
            yield return new WaitForSeconds(delay);
        }
    }

    public void ShowGameEndMenu()
    {
        EventManager.instance.DispatchEvent(HockeyShootoutEvents.GameFinishedDefault);

        if (arcadeGameStarted)
        {
            gameEndModal.ShowArcadeGameEndModal();
        }
        else
        {
            gameEndModal.ShowTimeTrialGameEndModal();
        }
        topRightUI.SetActive(false);
    }
    #endregion


    #region UI
    public void UpdateStats()
    {
        if (arcadeGameStarted)
        {
            shotsTakenText.SetText(shotsTaken.ToString() + " of " + arcadeMaxShots.ToString());

            //Clamp Scores
            if (goalsMade > arcadeMaxShots)
            {
                goalsMade = arcadeMaxShots;
            }
        }
        // Display goals made
        goalsMadeText.SetText(goalsMade.ToString());
    }

    /// <summary>
    /// In time trial the countdown begins at the same moment input and the goalie unlock.
    /// </summary>
    IEnumerator StartGameAfterDelay()
    {
        time = timeTrialDuration;
        timerStarted = false;
        UpdateTimer();

        yield return new WaitForSeconds(1);

        goalie.pauseMovement = false;
        puck.ignoreDragInput = false;
        
        if(timeTrialGameStarted)
        {
            timeRemainingText.gameObject.SetActive(true);
            timerStarted = true;
        }
    }

    public void ShowArcadeUI()
    {
        goalsDisplay.SetActive(true);
        shotsDisplay.SetActive(true);
    }

    public void HideAllGameUI()
    {
        timeDisplay.SetActive(false);
        shotsDisplay.SetActive(false);
        goalsDisplay.SetActive(false);
    }
    #endregion



    #region Time Trial Game

    public void StartTimeTrialGame()
    {
        ResetGame();

        ShowTimeTrialUI();
        UpdateStats();

        timeTrialGameStarted = true;

        gameEndModal.CloseModal();
        modeSelectMenu.SetActive(false);

        StartCoroutine(StartGameAfterDelay());

        topRightUI.SetActive(true);
    }

    public void ShowTimeTrialUI()
    {
        timeDisplay.SetActive(true);
        goalsDisplay.SetActive(true);
    }

    private void Update()
    {
        if (timerStarted && timeTrialGameStarted && !timerPaused)
        {
            time -= Time.deltaTime;
            UpdateTimer();

            // Clearing timerStarted stops the countdown. OnGameFinished then redraws the timer at
            // full duration.
            if (time < 0)
            {
                time = 0;
                timerStarted = false;
                OnGameFinished();
                return;
            }

            // time % 60 gives the seconds within the current minute, so 15.7 gives 15, which meets
            // a threshold of 15. Later frames call again, but the loop is already running.
            if(Mathf.FloorToInt(time%60) <= timerOpponenetThreshold)
            {
                EnableOpponentActivateLoop();
            }
        }
    }

    /// <summary>
    /// Formats as m:ss, so 65.4 shows 1:05 and 29.9 shows 0:29.
    /// </summary>
    public void UpdateTimer()
    {
        int minutes = Mathf.FloorToInt(time / 60);
        int seconds = Mathf.FloorToInt(time % 60);
        timeRemainingText.text = string.Format("{0:0}:{1:00}", minutes, seconds);
    }

    public void EndGame()
    {
        ShowGameModeSelectMenu();
    }

    public void QuitGame()
    {
        sceneNav.GoToHomebase();
    }
    #endregion

    /// <summary>
    /// From the mode menu this goes to the home scene. During or after a game it returns to the
    /// mode menu.
    /// </summary>
    public void OnReturnButtonClicked()
    {
        if(modeSelectMenu.gameObject.activeSelf)
        {
            QuitGame();
        }

        if(arcadeGameStarted || timeTrialGameStarted)
        {
            ShowGameModeSelectMenu();
        }
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(HockeyShootoutEvents.GoalScored, OnGoalScored);
    }
}

/*
 * Runs a sequence-memory game: the computer appends a random button index from 0 to 3 to Moves and
 * replays the sequence, and the player repeats it through button clicks routed to PlayerMove.
 * State controls which input is accepted and whether buttons are interactable. Mode changes the
 * replay: Memory shows only the newest move, and Timed shortens the pause and counts down a clock.
 * Turns advance through short coroutines scheduled with Timer, and ResetBoard and BackButton
 * cancel them all. Best scores live in PlayerPrefs under one key per mode; they are read into
 * TotalMovesCount and reported to listeners through GameFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace MemoryLights
  {
  public class GameController : MonoBehaviour
    {
    /// <summary>
    /// These are the PlayerPrefs keys for each mode's best score. CurrentKey picks one from Mode
    /// and falls back to the classic key for Multi.
    /// </summary>
    public static string BestTimeKey_Classic = "MEMORYLIGHTS_CLASSIC";
    public static string BestTimeKey_Timed = "MEMORYLIGHTS_TIMED";
    public static string BestTimeKey_Memory = "MEMORYLIGHTS_MEMORY";
    public static string SHOW_HIGH_SCORE_POPUP_EVENT = "ShowHighScorePopup";
    public static GameController instance;
    public ButtonController[] Buttons = new ButtonController[4];
    public Color defaultColor = Color.blue;
    public Color opponentColor = Color.red;
    public Color playerColor = Color.blue;
    public List<int> Moves = new List<int>();
    public List<int> PlayerMoves = new List<int>();

    public ButtonFade StartButton;
    public ButtonFade StartPanel;

    public float StartDelay = 0.75f;
    public float currentMoveDelay = 0.75f;

    /// <summary>
    /// Each read draws a new index; Random.Range with int arguments excludes the upper bound,
    /// giving 0 to 3.
    /// </summary>
    private int NextMove => Random.Range(0, 4);

    public GameState State;
    public GameMode Mode;
    /// <summary>
    /// StartTimer sets this to MaxTime, 10 seconds, whenever a Timed board is reset, so the 60 here
    /// applies only before the first reset.
    /// </summary>
    private float TimeRemaing = 60f;
    private float MaxTime = 10f;

    private int startupCurrent = 0;
    public SelectionPanel selection;

    public List<GameObject> HUDElements = new List<GameObject>();
    TextController Text;
    public AudioController Audio;
    private int MoveCount;
    /// <summary>
    /// Holds the best score of the current mode as loaded from PlayerPrefs; SetHighscore compares
    /// Moves.Count against it at game over.
    /// </summary>
    private int TotalMovesCount;

    public Action OnGameReset;

    public bool HighScoreShown;

    /// <summary>
    /// Returns float.MinValue when the mode has nothing stored. The popup check in
    /// HandleSinglePlayerInput also requires HighScore &gt; 0, so it never fires before a score
    /// exists.
    /// </summary>
    public float HighScore
      {
      get
        {
        return PlayerPrefs.GetFloat(CurrentKey,float.MinValue);
        }
      }
    
    public string CurrentKey{
      get
      {
        switch (Mode)
          {
          case GameMode.Timed:
            return BestTimeKey_Timed;
          case GameMode.Memory:
            return BestTimeKey_Memory;
          default:
            return BestTimeKey_Classic;
          }
      }
    }

    /// <summary>
    /// The timed clock runs only while the player is answering, so the computer's replay takes no
    /// time from it.
    /// </summary>
    private bool TimedRunning => Mode == GameMode.Timed && State == GameState.PlayerTurn;

    //--------------------------------------
    private void Awake()
      {
      Text = GetComponent<TextController>();
      Audio = GetComponent<AudioController>();
      // A later copy destroys its own object, and the first instance stays as the singleton.
      if (instance != null)
        {
        Destroy(gameObject);
        return;
        }
      instance = this;
      }
    //-------------------------------------
    private void Start()
      {
      ShowInGameHUD(false);
      StartButton.button.onClick.AddListener(() =>
      {
      StartGame();
      });
      GetHighScore();
      }
    //-------------------------------------
    private void Update()
      {
      if (Mode == GameMode.Timed)
        UpdateTimer();
      }
    //-------------------------------------
    public void ShowInGameHUD(bool b)
      {
      foreach (GameObject go in HUDElements)
        go.SetActive(b);
      }
    //-------------------------------------
    public void StartWithGameMode(GameMode mode)
      {
      SetGameMode(mode);
      Text.SetTimerVisability(mode == GameMode.Timed);
      // ResetBoard puts the game into Startup and rearms the start button. Play begins only when
      // that button is clicked and calls StartGame.
      ResetBoard();
      ShowInGameHUD(true);
      }
    //--------------------------------------
    private IEnumerator StartAnim()
      {
      // While State stays Startup, this lights each button in turn for 0.25 seconds, stepping
      // every 0.2 seconds; startupCurrent wraps from 3 back to 0.
      while (State == GameState.Startup)
        {
        Buttons[startupCurrent].SetHighlight(true, 0.25f);
        startupCurrent++;
        if (startupCurrent >= 4)
          startupCurrent = 0;
        yield return new WaitForSeconds(0.2f);
        }
      }
    //---------------------------------------
    public void StartGame()
      {
      // Lights all buttons for a second. The computer then picks the first move after 1 second,
      // except in Multi, where player one's first press starts the sequence.
      ShowHighlights();
      if (Mode != GameMode.Multi)
        {
        SetGameState(GameState.ComputerTurn);
        StartCoroutine(Timer(1f, () => ProceedToComputerNextTurn()));
        }
      else
        {
        SetGameState(GameState.PlayerOne);
        WaitForPlayer();
        }
      ShowInGameHUD(true);
      }
    //-------------------------------------
    private void SetGameMode(GameMode mode)
      {
      Mode = mode;
      TotalMovesCount = 0;
      GetHighScore();
      Text.SetGameMode(mode);
      }
    //---------------------------------------
    private void SetGameState(GameState state)
      {
      State = state;
      Text.SetTurn(state);
      // Buttons are locked only in ComputerTurn. Startup, End and the player states leave them
      // clickable, and the input handlers' state checks decide what a click does.
      if (state == GameState.ComputerTurn)
        SetButtonsInteractable(false);
      else
        SetButtonsInteractable(true);
      }
    //---------------------------------------
    private void UpdateTimer()
      {
      // Once End is reached, the displayed clock freezes. Otherwise the display refreshes every
      // frame, time drains only while TimedRunning, and reaching zero calls OutOfTime, whose
      // GameOver sets End.
      if (State == GameState.End)
        return;
      if (TimedRunning)
        TimeRemaing -= Time.deltaTime;
      Text.SetTimer((int)TimeRemaing);
      if (TimeRemaing <= 0)
        OutOfTime();
      }
    //--------------------------------------
    private void WaitForPlayer()
      {
      ClearButtons();
      }
    //---------------------------------------
    public void PlayerMove(int i, Action OnHighlight)
      {
      if (Mode == GameMode.Multi)
        HandleMultiInput(i, OnHighlight);
      else
        HandleSinglePlayerInput(i, OnHighlight);
      }
    //---------------------------------------
    private void HandleMultiInput(int i, Action OnHighlight)
      {
      if (State != GameState.PlayerOne && State != GameState.PlayerTwo)
        return;
      // In Multi, each turn first repeats the shared sequence and then adds one move. While
      // PlayerMoves is shorter than Moves, the press is checked against the next expected move;
      // once they are equal, the press is appended as the new move and the turn passes. For
      // example, Moves = [2] and a press of 2 then 0 gives Moves = [2, 0].
      if (PlayerMoves.Count == Moves.Count)
        {
        Audio.PlayButton(i);
        Moves.Add(i);
        OnHighlight();
        EndPlayerTurn();
        }
      else
        {
        PlayerMoves.Add(i);
        if (Moves[PlayerMoves.Count - 1] == i)
          {
          Audio.PlayButton(i);
          Text.SetMoves(Moves.Count);
          OnHighlight();
          }
        else
          {
          // A wrong press flashes every button, plays the error sound and ends the round. Multi
          // saves no score.
          ShowWrongSelection();
          Audio.PlayWrong();
          GameOverMulti();
          return;
          }
        }
      }
    //---------------------------------------
    private void EndPlayerTurn()
      {
      // Clearing PlayerMoves makes the next player start checking from the first move of the
      // sequence.
      PlayerMoves.Clear();
      if (State == GameState.PlayerOne)
        SetGameState(GameState.PlayerTwo);
      else
        SetGameState(GameState.PlayerOne);
      }
    //---------------------------------------
    private void HandleSinglePlayerInput(int i, Action OnHighlight)
      {
      // Clicks outside PlayerTurn are dropped, including those during the replay and after the
      // game ends.
      if (State != GameState.PlayerTurn)
        return;
      PlayerMoves.Add(i);
      // PlayerMoves.Count - 1 is the position just answered, so each press is compared with the
      // matching entry of Moves.
      if (Moves[PlayerMoves.Count - 1] == i)
        {
        Audio.PlayButton(i);
        if (PlayerMoves.Count == Moves.Count)
          {
          // The popup fires at most once per game, because ResetBoard clears HighScoreShown. For
          // example, with a stored best of 5, it fires when the player completes a sequence of 6.
          if (!HighScoreShown && Moves.Count > HighScore && HighScore>0){
              EventManager.instance.DispatchEvent(SHOW_HIGH_SCORE_POPUP_EVENT,null);
              HighScoreShown = true;             
            }
          Text.SetMoves(Moves.Count);
          // State becomes ComputerTurn before the 0.25 second delay, so buttons are locked and
          // clicks are ignored until the next sequence has played.
          SetGameState(GameState.ComputerTurn);
          PlayerMoves.Clear();
          OnHighlight();
          if (Mode != GameMode.Timed)
            StartCoroutine(Timer(0.25f, () => ProceedToComputerNextTurn()));
          else
            StartCoroutine(Timer(0.25f, () => ProceedToComputerNextTurn()));
          }
        else
          OnHighlight();
        }
      else
        {
        ShowWrongSelection();
        Audio.PlayWrong();
        GameOver();
        }
      }
    //---------------------------------------
    private void ProceedToComputerNextTurn()
      {
      // The computer extends the sequence by one random button, then replays it.
      int move = NextMove;
      Moves.Add(move);
      StartCoroutine(PlaySequence());
      }
    //---------------------------------------
    private IEnumerator PlaySequence()
      {
      // Waits in 0.1 second steps: 1 second before the replay, or 0.4 seconds in Timed mode.
      float delayTimer = 1f;
      if (Mode == GameMode.Timed)
        delayTimer = 0.4f;
      float current = 0f;
      while (current < delayTimer)
      {
        current += 0.1f;
        yield return new WaitForSeconds(0.1f);
      }
      int currentMoveCount = 0;
      // Memory starts at the last index, so only the newly added move is shown. Other modes replay
      // the whole sequence, lighting each button for half of currentMoveDelay and spacing the
      // steps a full delay apart.
      if (Mode == GameMode.Memory)
        currentMoveCount = Moves.Count-1;
      while (currentMoveCount < Moves.Count)
        {
        Audio.PlayButton(Moves[currentMoveCount]);
        Buttons[Moves[currentMoveCount]].SetHighlight(true, currentMoveDelay / 2);
        currentMoveCount++;
        yield return new WaitForSeconds(currentMoveDelay);
        }
      // A hundredth of a second after the last step, highlights are cleared and input is unlocked.
      StartCoroutine(Timer(0.01f, () => ClearButtons()));
      StartCoroutine(Timer(0.01f, () => SetGameState(GameState.PlayerTurn)));
      // Each replay makes the next one 5% faster: 0.75 s becomes about 0.7125 s, then about 0.677
      // s. GameOver and BackButton restore StartDelay.
      currentMoveDelay *= 0.95f;
      }
    //---------------------------------------
    public void BackButton()
      {
      // State is assigned directly rather than through SetGameState, so turn text and
      // interactivity are not updated here. StopAllCoroutines cancels any pending replay or reset.
      ClearBoard();
      State = GameState.Startup;
      StopAllCoroutines();
      currentMoveDelay = StartDelay;
      selection.ShowMenu();
      }
    //---------------------------------------
    private void OutOfTime()
      {
      ShowWrongSelection();
      Audio.PlayWrong();
      GameOver();
      }
    //---------------------------------------
    public System.Action<int,bool> GameFinished;
    /// <summary>
    /// The score is Moves.Count - 1, because the last entry is the move the player missed.
    /// SetHighscore runs first, so the flag compares against the updated best: a best of 3 with
    /// Moves.Count 5 stores 4 and reports (4, true). GameFinished must already have a subscriber;
    /// MemoryLights_UIManager adds one in Start. The board resets after 3 seconds, and the
    /// round-over sound plays at 0.5 seconds.
    /// </summary>
    private void GameOver()
      {
      SetHighscore();
      GameFinished(Moves.Count - 1,Moves.Count>TotalMovesCount);
      ClearBoard();
      SetGameState(GameState.End);
      currentMoveDelay = StartDelay;
      StartCoroutine(Timer(3f, () => ResetBoard()));
      StartCoroutine(Timer(0.5f, () => PlayRoundOverSound()));
    }
    //---------------------------------------
    private void GameOverMulti()
      {
      ClearBoard();
      SetGameState(GameState.End);
      StartCoroutine(Timer(3f, () => ResetBoard()));
      }
    //---------------------------------------
    private void SetHighscore()
      {
      // Moves.Count is the score plus one. With a best of 3, Moves.Count 4 (score 3) still counts
      // as a win, stores 3 again and shows the win state.
      if (Moves.Count > TotalMovesCount)
        {
        TotalMovesCount = Moves.Count - 1;
        Text.SetTotalMoves(TotalMovesCount);
        PlayerPrefs.SetFloat(CurrentKey, TotalMovesCount);
        Text.SetwinState();
        }
      else
        Text.SetLoseState();
      }
    //---------------------------------------
    private void GetHighScore()
      {
      // When the mode has no stored key, TotalMovesCount is left as it was. SetGameMode zeroes it
      // first, so a mode never played starts at 0.
      if (PlayerPrefs.HasKey(CurrentKey))
        {
        TotalMovesCount = (int)PlayerPrefs.GetFloat(CurrentKey, 0);
        Text.SetTotalMoves(TotalMovesCount);
        }
      }
    //---------------------------------------
    private void PlayRoundOverSound()
      {
      Audio.PlayRoundOver();
      }
    //---------------------------------------
    public void OnResetBoard(){
      ResetBoard();
    }
    /// <summary>
    /// Returns to Startup: clears the sequence, cancels every pending coroutine on this object,
    /// resets the Timed clock to MaxTime and rearms the start button and panel so StartGame can run
    /// again. OnGameReset listeners are notified here.
    /// </summary>
    private void ResetBoard()
      {
      ClearBoard();
      SetGameState(GameState.Startup);
      StopAllCoroutines();
      Text.SelectComputer();
      HighScoreShown=false;
      if (Mode == GameMode.Timed)
        StartTimer();
      Text.FindTotalMoves();
      OnGameReset?.Invoke();
      StartButton.Reset();
      StartPanel.Reset();
      }
    //---------------------------------------
    private void StartTimer()
      {
      TimeRemaing = MaxTime;
      }
    //---------------------------------------
    private void ClearBoard()
      {
      PlayerMoves.Clear();
      Moves.Clear();
      Text.SetMoves(0);
      }
    //---------------------------------------
    private void ShowHighlights()
      {
      foreach (ButtonController button in Buttons)
        button.SetHighlight(true, 1f);
      }
    //---------------------------------------
    private void SetButtonsInteractable(bool val)
      {
      foreach (ButtonController button in Buttons)
        button.SetInteractable(val);
      }
    //---------------------------------------
    private void ShowWrongSelection()
      {
      foreach (ButtonController button in Buttons)
        button.FlashColor(Color.red, 1f, false);
      }
    //---------------------------------------
    private void ShowCorrectSelection()
      {
      foreach (ButtonController button in Buttons)
        button.FlashColor(Color.green, 0.5f, false);
      }
    //---------------------------------------
    private IEnumerator Timer(float time, Action action)
      {
      yield return new WaitForSeconds(time);
      action();
      }
    //---------------------------------------
    private void ClearButtons()
      {
      foreach (ButtonController button in Buttons)
        button.SetHighlight(false);
      }
    //---------------------------------------
    public int GetButtonValue(ButtonController button)
      {
      // This is a linear search by reference through Buttons, and it gives -1 when the button is
      // not listed.
      for (int i = 0; i < Buttons.Length; i++)
        if (Buttons[i] == button)
          return i;
      return -1;
      }
    }
  }

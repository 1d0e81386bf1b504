/*
 * Drives the puzzle scene's interface. Start wires the buttons, restores the hint and snap
 * settings from PlayerPrefs into paired on/off toggles, and only then adds the toggle listeners. A
 * snap change goes through a confirm modal that resets the board before the setting flips. A hint
 * change sends an event only when the state really changes. On a win the timer stops, the win
 * sound is dispatched, and after five seconds the win panel shows the run time beside a best time
 * kept in PlayerPrefs.
 */
using Advent.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using Templates.Whimsy.Games.Puzzle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WhimsicalPuzzle;

public partial class WhimsySceneManager : MonoBehaviour
{
    /// <summary>
    /// Defaults to true when no snap preference has been saved yet.
    /// </summary>
    private bool Snappable = true;

    public Button HintButton;

    public Button RestartButton;

    public Button OptionsButton;

    public Button LevelsButton;

    public GameObject OptionsPanel;

    public ConfirmModal ExitModal;

    public ConfirmModal ResetModal;

    public GameObject SelectionPanel;

    public GameObject WinPanel;

    public TextMeshProUGUI WinTimeText;

    public WhimsicalPuzzle.GameStateMachine GameStateMachine;

    public Toggle Snap_Toggle_On;

    public Toggle Snap_Toggle_Off;

    public Toggle Hint_Toggle_On;

    public Toggle Hint_Toggle_Off;

    /// <summary>
    /// Defaults to false when no hint preference has been saved yet.
    /// </summary>
    private bool HintVisable;

    public WhimsyTimer timer;

    private string _snappablePrefsKey = "WHIMSICAL_PUZZLE_SNAPPABLE";

    private string _HintVisabelPrefsKey = "WHIMSICAL_PUZZLE_HINT";

    /// <summary>
    /// The best time is stored as whole seconds.
    /// </summary>
    public string _BESTTIMEPrefKey = "WHIMSICAL_PUZZLE_TIME";

    public SceneNavigationComponent nav;

    public AudioClip ClickSFX;

    private void Start()
    {
        HintButton.onClick.AddListener(OnHintButton);
        RestartButton.onClick.AddListener(OnRestartButton);
        OptionsButton.onClick.AddListener(OnOptionsButton);
        LevelsButton.onClick.AddListener(OnLevelsButton);
        if (GameStateMachine == null)
        {
            GameStateMachine = UnityEngine.Object.FindFirstObjectByType<WhimsicalPuzzle.GameStateMachine>();
        }
        if (PlayerPrefs.HasKey(_HintVisabelPrefsKey))
        {
            // A stored 1 means true, and any other stored int reads as false.
            HintVisable = PlayerPrefs.GetInt(_HintVisabelPrefsKey) == 1;
        }
        if (PlayerPrefs.HasKey(_snappablePrefsKey))
        {
            Snappable = PlayerPrefs.GetInt(_snappablePrefsKey) == 1;
        }
        // Values are set without notifying, and the listeners are added after this point, so
        // restoring the saved state fires no handler.
        Hint_Toggle_On.SetIsOnWithoutNotify(HintVisable);
        Hint_Toggle_Off.SetIsOnWithoutNotify(!HintVisable);
        Snap_Toggle_On.SetIsOnWithoutNotify(Snappable);
        Snap_Toggle_Off.SetIsOnWithoutNotify(!Snappable);
        Hint_Toggle_On.onValueChanged.AddListener(SetHintImageOn);
        Hint_Toggle_Off.onValueChanged.AddListener(SetHintImageOff);
        // Both snap toggles route to ToggleSnap, so a change to either one opens the confirm
        // modal.
        Snap_Toggle_On.onValueChanged.AddListener(ToggleSnap);
        Snap_Toggle_Off.onValueChanged.AddListener(ToggleSnap);
        Hint_Toggle_Off.onValueChanged.AddListener(PlayClickSound);
        Hint_Toggle_On.onValueChanged.AddListener(PlayClickSound);
        Snap_Toggle_Off.onValueChanged.AddListener(PlayClickSound);
        Snap_Toggle_On.onValueChanged.AddListener(PlayClickSound);
    }

    public void PlayClickSound(bool b)
    {
        SFXPlayer.instance.PlayOneShot(ClickSFX);
    }

    /// <summary>
    /// The timer stops and the win sound is dispatched at once, but the panel waits 5 seconds.
    /// </summary>
    public void StartWinPanelDelay()
    {
        timer.StopTimer();
        StartCoroutine(DelayAction(delegate
        {
            ShowWinPanel();
        }, 5f));
        EventManager.instance.DispatchEvent(WhimsySFX.WHIMSY_WIN_SFX, this);
    }

    /// <summary>
    /// Waits the given number of seconds on WaitForSeconds, which counts scaled game time, and then
    /// invokes the action if it is not null.
    /// </summary>
    public IEnumerator DelayAction(Action action, float delayTime)
    {
        Debug.Log("Delaying action for: " + delayTime + " seconds");
        yield return new WaitForSeconds(delayTime);
        Debug.Log("Executing delayed action");
        action?.Invoke();
    }

    public void ShowWinPanel()
    {
        WinPanel.SetActive(value: true);
        timer.StopTimer();
        // If the stored best is 90 and this run took 75.4 s, 90 > 75.4, so 75 is saved and shown.
        // If the stored best is 60, it is kept unchanged. With no stored key, this run becomes the
        // best.
        int num = 0;
        if (PlayerPrefs.HasKey(_BESTTIMEPrefKey))
        {
            num = PlayerPrefs.GetInt(_BESTTIMEPrefKey);
            if (num > timer.TimePassed().TotalSeconds)
            {
                num = (int)timer.TimePassed().TotalSeconds;
                PlayerPrefs.SetInt(_BESTTIMEPrefKey, num);
            }
        }
        else
        {
            num = (int)timer.TimePassed().TotalSeconds;
            PlayerPrefs.SetInt(_BESTTIMEPrefKey, num);
        }
        TimeSpan timeSpan = TimeSpan.FromSeconds(num);
        // The "mm':'ss" format shows only the minutes component of the TimeSpan, so 3725 s
        // displays as 02:05.
        string text = "Time: " + timer.TimePassed().ToString("mm':'ss") + "   Best Time: " + timeSpan.ToString("mm':'ss");
        WinTimeText.text = text;
    }

    /// <summary>
    /// The bool is ignored. Confirming sends ToggleSnappable, resets the board, flips Snappable and
    /// resyncs both toggles. Cancelling puts the toggles back to the unchanged Snappable, which
    /// undoes the click on screen.
    /// </summary>
    private void ToggleSnap(bool b)
    {
        OptionsPanel.SetActive(value: false);
        ResetModal.SetupModal(delegate
        {
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.ToggleSnappable, null);
            GameStateMachine.ResetBoard();
            Snappable = !Snappable;
            Snap_Toggle_On.SetIsOnWithoutNotify(Snappable);
            Snap_Toggle_Off.SetIsOnWithoutNotify(!Snappable);
        }, delegate
        {
            ResetModal.hideModal();
            Snap_Toggle_On.SetIsOnWithoutNotify(Snappable);
            Snap_Toggle_Off.SetIsOnWithoutNotify(!Snappable);
        });
        ResetModal.showModal();
    }

    public void OnPlayAgain()
    {
        GameStateMachine.ResetBoard();
    }

    private void OnHintButton()
    {
        EventManager.instance.DispatchEvent(TemplatePuzzleEvents.FlashHintImage, null);
    }

    private void OnOptionsButton()
    {
        OptionsPanel.SetActive(value: true);
    }

    /// <summary>
    /// The same ShowHintImage event is sent for both directions. This guard keeps it to one
    /// dispatch per real change, and the toggles are resynced either way.
    /// </summary>
    public void SetHintImageOn(bool v)
    {
        if (!HintVisable)
        {
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.ShowHintImage, null);
            HintVisable = true;
        }
        Hint_Toggle_On.SetIsOnWithoutNotify(HintVisable);
        Hint_Toggle_Off.SetIsOnWithoutNotify(!HintVisable);
    }

    public void SetHintImageOff(bool v)
    {
        if (HintVisable)
        {
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.ShowHintImage, null);
            HintVisable = false;
        }
        Hint_Toggle_On.SetIsOnWithoutNotify(HintVisable);
        Hint_Toggle_Off.SetIsOnWithoutNotify(!HintVisable);
    }

    private void OnDestroy()
    {
        // Only the four button listeners added in Start are cleared here.
        HintButton.onClick.RemoveAllListeners();
        RestartButton.onClick.RemoveAllListeners();
        OptionsButton.onClick.RemoveAllListeners();
        LevelsButton.onClick.RemoveAllListeners();
    }

    private void RestartBoard()
    {
        GameStateMachine.ResetBoard();
    }

    private void GoToNavigationScene()
    {
        nav.GoToScene();
    }
}

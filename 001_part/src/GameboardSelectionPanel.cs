/*
 * Lets the player pick one of three boards with toggles, and asks for confirmation first when a
 * game is running. OpenPanel rebinds the toggle listeners, blocks game input and marks the toggle
 * for MahjongBoard.Selection without firing events. A toggle turning on either applies that board
 * at once or stores its index in tempselection and shows the confirmation panel.
 * ConfirmBoardChange then applies the stored index. Applying a board sets MahjongBoard.Selection,
 * resets the board, marks the toggle and closes the panel, which unblocks input.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameboardSelectionPanel : MonoBehaviour
{
    public GameManager gameManager;
    public OnboardingManager onboardingManager;
    public GameObject selectionPanel;
    public GameObject ConfirmationPanel;
    public Button button1;
    public Button button2;
    public Button button3;

    public ToggleGroup tGroup;
    public Toggle FirstToggle;
    public Toggle SecondToggle;
    public Toggle ThirdToggle;

    public AudioClip toggleSFX;
    public UnityEvent onTogglePressed;
    bool gameRunning;

    /// <summary>
    /// Static, so every instance shares it; it holds the pending board index from
    /// OpenBoardVerification until ConfirmBoardChange.
    /// </summary>
    static int tempselection;

    private void AddListeners()
    {
        // Clearing first keeps repeated calls from stacking duplicate handlers on each toggle.
        RemoveListeners();
        // value is false when a toggle turns off, and OpenBoardVerification returns early then, so
        // only the toggle turning on picks a board.
        FirstToggle.onValueChanged.AddListener(delegate (bool value) { OpenBoardVerification(0, value); });
        FirstToggle.onValueChanged.AddListener(delegate (bool value) { onTogglePressed.Invoke(); });

        SecondToggle.onValueChanged.AddListener(delegate (bool value) { OpenBoardVerification(1, value); });
        SecondToggle.onValueChanged.AddListener(delegate (bool value) { onTogglePressed.Invoke(); });

        ThirdToggle.onValueChanged.AddListener(delegate (bool value) { OpenBoardVerification(2, value); });
        ThirdToggle.onValueChanged.AddListener(delegate (bool value) { onTogglePressed.Invoke(); });
    }

    private void RemoveListeners()
    {
        FirstToggle.onValueChanged.RemoveAllListeners();
        SecondToggle.onValueChanged.RemoveAllListeners();
        ThirdToggle.onValueChanged.RemoveAllListeners();

    }

    public void OpenPanel(bool _gameRunning)
    {
        RemoveListeners();
        selectionPanel.SetActive(true);
        AddListeners();
        gameRunning = _gameRunning;
        gameManager.BlockInput = true;
        // SetIsOnWithoutNotify in SetSelection keeps the just-added listeners from treating this
        // as a player choice.
        SetSelection((int)MahjongBoard.Selection);
    }

    public void ClosePanel()
    {
        RemoveListeners();
        selectionPanel.SetActive(false);
        gameManager.BlockInput = false;
    }

    public void OpenBoardVerification(int i, bool value = false)
    {
        if (!value)
            return;
        SFXPlayer.instance.PlaySFXInterruptable(toggleSFX);
        if (!gameRunning)
        {
            HandleBoardSelection(i);
        }
        else
        {
            if (selectionPanel != null)
            {
                selectionPanel.SetActive(false);
            }

            if(onboardingManager != null)
            {
                onboardingManager.CloseOnboarding();
            }
            tempselection = i;
            ConfirmationPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike the overload above, this one has no on/off check and plays no sound.
    /// </summary>
    public void OpenBoardVerification(int i)
    {
        if (!gameRunning)
        {
            HandleBoardSelection(i);
        }
        else
        {
            if (selectionPanel != null)
            {
                selectionPanel.SetActive(false);
            }

            if (onboardingManager != null)
            {
                onboardingManager.CloseOnboarding();
            }
            tempselection = i;
            ConfirmationPanel.SetActive(true);
        }
    }

    public void ConfirmBoardChange()
    {
        HandleBoardSelection(tempselection);
    }

    public void HandleBoardSelection(int i)
    {
        MahjongBoard.Selection = i;
        gameManager.ResetBoard();
        SetSelection(i);

        if (selectionPanel != null)
            ClosePanel();
    }

    public void ResetCurrentSelection()
    {
        // Outside the first run, later picks go through confirmation; on the first run gameRunning
        // keeps its value.
        if(!onboardingManager.IsFirstRun)
            gameRunning = true;

        AddListeners();
        SetSelection((int)MahjongBoard.Selection);
    }

    /// <summary>
    /// Indexes other than 0, 1 and 2 leave every toggle as it is.
    /// </summary>
    private void SetSelection(int i)
    {
        switch (i)
        {
            case 1:
                SecondToggle.SetIsOnWithoutNotify(true);
                break;
            case 2:
                ThirdToggle.SetIsOnWithoutNotify(true);
                break;
            case 0:
                FirstToggle.SetIsOnWithoutNotify(true);
                break;
        }
    }

}
